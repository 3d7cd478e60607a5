/* Stand-in for the fingerprint engine library of the nitgen plugin folder (NGStar.dll): the program
 * only loads it (kernel32 LoadLibrary, from the folder SetDllDirectory named) to see that the engine
 * is installed; the SDK calls themselves are answered by the managed stand-in in stubs/NITGEN. */
int NGStar_Version(void)
{
    return 1;
}
