/*
 * Declares delegate signatures that can be marshaled to native function pointers for capture,
 * enroll/verify and identification callbacks, each passing an image buffer, its size, a spoof
 * value and status codes into managed code.
 */
using System.Runtime.InteropServices;
using VCOMWrapper;
using static VCOMWrapper.VCOMWrapper;

namespace VCOMBiometrics
{
    /// <summary>
    /// Stdcall marshaling: keep the delegate instance referenced while native code holds its
    /// pointer, or the garbage collector may reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int
        CaptureCallbackDelegate(/*Parameters*/
                              byte[] pImage,
                              int width,
                              int height,
                              int nBytesPerPixel,
                              int nSpoof,
                              VCOM_BIO_STATUS_TYPE status,
                              V100_ACQ_STATUS_TYPE acqStatus);

    /// <summary>
    /// Same parameters as CaptureCallbackDelegate, but a distinct type, so instances are not
    /// interchangeable.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int
        EnrollandVerifyCallbackDelegate(/*Parameters*/
                              byte[] pImage,
                              int width,
                              int height,
                              int nBytesPerPixel,
                              int nSpoof,
                              VCOM_BIO_STATUS_TYPE status,
                              V100_ACQ_STATUS_TYPE acqStatus);

    /// <summary>
    /// Marshaling is positional, so parameter order must match the native callback exactly.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate int
        IDCallbackDelegate(/*Parameters*/
                              byte[] pImage,
                              int width,
                              int height,
                              int nBytesPerPixel,
                              int nSpoof,
                              VCOM_BIO_STATUS_TYPE status,
                              MX00_ID_RESULT IDResult,
                              V100_OP_ERROR operr,
                              V100_ACQ_STATUS_TYPE acqStatus,
                              uint nParameter);

    /// <summary>
    /// Returns nothing and receives only a database group number.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void IDSetWorkingDBText(/*Parameters*/ uint nDBGroup);
}
