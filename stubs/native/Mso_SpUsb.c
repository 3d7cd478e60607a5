/* Stand-in for the fingerprint scanner's USB driver library (Mso_SpUsb.dll). The program only
 * loads it from the morpho/Idemia plugin folder (DevicesCheckMORPHO) and calls none of its
 * functions; the scanner itself is the managed stand-in in stubs/Morpho. */
int Mso_SpUsb_Loaded = 1;
