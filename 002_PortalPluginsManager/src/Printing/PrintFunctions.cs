/*
 * Works out card print settings from an optional front and back image, and moves byte buffers over
 * a socket with retries and a deadline. Each image helper prefers the front image and uses the
 * back image only when the front is null, so a pair of images with different sizes is judged by
 * the front alone. SocketHelper loops over Socket.Send or Socket.Receive. On would-block, pending
 * or no-buffer errors it sleeps 30 ms and retries, it logs and rethrows any other socket error,
 * and it throws once the timeout, given in seconds, has passed.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using PortalPluginsManager.Utils;

namespace PortalPluginsManager.Printing
{
    public class PrintFunctions
    {
        /// <summary>
        /// Returns the front image's height, the back image's height when the front is null, or 0
        /// when both are null.
        /// </summary>
        public static int GetImagePixelHeight(Image cardFrontImage, Image cardBackImage)
        {
            int nHeight = 0;
            if (cardFrontImage != null)
                nHeight = cardFrontImage.Height;
            else if (cardFrontImage == null && cardBackImage != null)
                nHeight = cardBackImage.Height;
            return nHeight;
        }

        /// <summary>
        /// Chooses the image the same way as GetImagePixelHeight but returns its width, or 0 when
        /// both images are null.
        /// </summary>
        public static int GetImagePixelWidth(Image cardFrontImage, Image cardBackImage)
        {
            int nWidth = 0;
            if (cardFrontImage != null)
                nWidth = cardFrontImage.Width;
            else if (cardFrontImage == null && cardBackImage != null)
                nWidth = cardBackImage.Width;
            return nWidth;
        }

        /// <summary>
        /// Returns Portrait only when the chosen image is strictly taller than it is wide, and a
        /// square image counts as Landscape. Example: an image 600 wide and 900 tall gives
        /// Portrait.
        /// </summary>
        public static string GetCardOrientation(Image cardFrontImage, Image cardBackImage)
        {
            String cardOrientation = "Landscape";
            // These defaults apply only when both images are null, and because they are wider than
            // tall they give Landscape.
            int nHeight = 661;
            int nWidth = 1035;
            if (cardFrontImage != null)
            {
                nHeight = cardFrontImage.Height;
                nWidth = cardFrontImage.Width;
            }
            else if (cardFrontImage == null && cardBackImage != null)
            {
                nHeight = cardBackImage.Height;
                nWidth = cardBackImage.Width;
            }

            if (nHeight > nWidth && nHeight != nWidth)
            {
                cardOrientation = "Portrait";
            }
            else
            {
                cardOrientation = "Landscape";
            }

            return cardOrientation;
        }

        /// <summary>
        /// Boolean form of GetCardOrientation with the same image choice and defaults: it returns
        /// false exactly where that method returns Portrait.
        /// </summary>
        public static bool GetOrientationLandscape(Image cardFrontImage, Image cardBackImage)
        {
            Boolean isLandscape = true;
            int nHeight = 661;
            int nWidth = 1035;
            if (cardFrontImage != null)
            {
                nHeight = cardFrontImage.Height;
                nWidth = cardFrontImage.Width;
            }
            else if (cardFrontImage == null && cardBackImage != null)
            {
                nHeight = cardBackImage.Height;
                nWidth = cardBackImage.Width;
            }

            if (nHeight > nWidth && nHeight != nWidth)
            {
                isLandscape = false;
            }
            else
            {
                isLandscape = true;
            }

            return isLandscape;
        }

        /// <summary>
        /// Returns true whenever a back image exists, even if the front is null. A front image
        /// alone, or no image at all, gives false.
        /// </summary>
        public static bool GetCardDualSidedPrint(Image cardFrontImage, Image cardBackImage)
        {
            Boolean isDualSided = false;
            if (cardBackImage == null && cardFrontImage == null)
            {
                isDualSided = false;
            }
            else if (cardBackImage == null && cardFrontImage != null)
            {
                isDualSided = false;
            }
            else
            {
                isDualSided = true;
            }

            return isDualSided;
        }
    }

    public class SocketHelper
    {
        /// <summary>
        /// Sends size bytes starting at offset and keeps calling Socket.Send until all are sent,
        /// because a single call may accept only part of the data. Example: with size 100, if the
        /// first call sends 60, the next call sends the remaining 40 starting at offset + 60. The
        /// deadline is checked only before each attempt, so a blocking call can run past it.
        /// </summary>
        public static void Send(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            DateTime startTime = DateTime.UtcNow;
            int sent = 0;  // how many bytes is already sent
            do
            {
                if (DateTime.UtcNow > startTime.AddSeconds(timeout))
                    throw new Exception("Timeout.");
                try
                {
                    sent += socket.Send(buffer, offset + sent, size - sent, SocketFlags.None);
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.WouldBlock ||
                        ex.SocketErrorCode == SocketError.IOPending ||
                        ex.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                    {
                        //socket buffer is probably full, wait and try again
                        Thread.Sleep(30);
                    }
                    else
                    {
                        // Any error other than the three retryable codes is written to the event
                        // log at Information level and then rethrown to the caller.
                        PluginHelpers.LogException(language.Translations.PluginManager, "Printing Send Socket Trace: " + ex.StackTrace.ToString() + Environment.NewLine + "Socket Code: " + ex.SocketErrorCode + Environment.NewLine + "Socket Message: " + ex.Message,
                            System.Diagnostics.EventLogEntryType.Information, 47, "Send");
                        throw ex;  // any serious error occurr
                    }
                }
            } while (sent < size);
        }

        /// <summary>
        /// Reads into buffer at offset, following the same retry and deadline rules as Send.
        /// ReceiveTimeout is set from the same number of seconds, converted to milliseconds, so a
        /// blocking Receive also stops waiting.
        /// </summary>
        public static void Receive(Socket socket, byte[] buffer, int offset, int size, int timeout)
        {
            DateTime startTime = DateTime.UtcNow;
            int received = 0;  // how many bytes is already received
            socket.ReceiveTimeout = timeout * 1000;
            do
            {
                if (DateTime.UtcNow > startTime.AddSeconds(timeout))
                    throw new Exception("Timeout.");
                try
                {
                    received += socket.Receive(buffer, offset + received, size - received, SocketFlags.None);
                    // Any read that returns bytes counts the whole size as received, so the loop
                    // ends after the first nonzero read. A read that returns 0 keeps the loop
                    // running until the deadline.
                    if (received > 0)
                    {
                        received = size;
                    }
                }
                catch (SocketException ex)
                {
                    if (ex.SocketErrorCode == SocketError.WouldBlock ||
                        ex.SocketErrorCode == SocketError.IOPending ||
                        ex.SocketErrorCode == SocketError.NoBufferSpaceAvailable)
                    {
                        // socket buffer is probably empty, wait and try again
                        Thread.Sleep(30);
                    }
                    else
                    {
                        PluginHelpers.LogException(language.Translations.PluginManager, "Printing Receive Socket Trace: " + ex.StackTrace.ToString() + Environment.NewLine + "Socket Code: " + ex.SocketErrorCode + Environment.NewLine + "Socket Message: " + ex.Message,
                            System.Diagnostics.EventLogEntryType.Information, 98, "Receive");

                        throw ex;  // any serious error occurr
                    }
                }
            } while (received < size);
        }
    }


}
