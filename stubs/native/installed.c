/* Stand-in for the driver libraries that the program only loads (kernel32 LoadLibrary, from the
 * plugin folder SetDllDirectory named) to see that a device's software is installed, and calls
 * nothing of: NGStar.dll of the nitgen folder and Mso_SpUsb.dll of the morpho/Idemia folders.
 * The scanners themselves are the managed stand-ins in stubs/NITGEN and stubs/Morpho. */
int installed = 1;
