// Stand-in for the Morpho acquisition SDK (Morpho.MorphoAcquisition): only the members
// 002_PortalPluginsManager calls. The scanner's behaviour is written by the Morpho issue.
namespace Morpho.MorphoAcquisition
{
    /// <summary>
    /// Values 0..8 in the order of Models.MorphoFormatEnum, which the code casts by value.
    /// </summary>
    public enum TemplateFormat
    {
        CFV = 0,
        PKMAT = 1,
        PKCOMPV2 = 2,
        ANSI_378 = 3,
        ISO_19794_2_FMR = 4,
        ISO_19794_2_Card_Format_Normal_Size = 5,
        ISO_19794_2_Card_Format_Compact_Size = 6,
        PK_FVP = 7,
        PKLITE = 8,
        MORPHO_NO_PK_FFD = 9
    }

    public enum CoderAlgorithm
    {
        V6,
        V9,
        V10,
        EmbeddedCoder
    }
}
