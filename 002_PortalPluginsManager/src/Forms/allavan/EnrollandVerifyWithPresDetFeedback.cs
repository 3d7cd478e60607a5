/*
 * Runs a chain of up to four fingerprint captures on the form's selected sensor and matches the
 * first, third and fourth captures against the second. Run blocks and sleeps one second between
 * captures. After every capture and match it checks the form's m_bStayInEnrollandVerify flag; if
 * that flag is cleared, or a capture fails, the chain ends with m_DelegateCaptureDone(false).
 * Progress images go through CaptureForEnrollNVerifyDone. Results are marshalled through Invoke to
 * m_DelegateMatchDone for the first two matches and to m_DelegateVerifyDone for the last. A score
 * below MatchThreshold stops the chain.
 */
using System;
using System.Threading;
using VCOMBiometrics;
using PortalPluginsManager.Models;
using Timer = System.Threading.Timer;

namespace PortalPluginsManager.Forms.allavan
{
    /// <summary>
    /// Holds only the form reference. The sensor, VCOMBiometrics instance, flags and delegates it
    /// uses all belong to the form, so the form must set them before Run is called.
    /// </summary>
    class EnrollandVerifyWithPresDetFeedback
    {
        //================================================================
        // DATA MEMBERS
        //================================================================

        private const uint MatchThreshold = 30000;

        // app form
        private frmAllavanCapture m_form;

        //================================================================
        // LOCAL METHODS
        //================================================================

        //============================================================
        // constructor
        public EnrollandVerifyWithPresDetFeedback(frmAllavanCapture form)
        {
            m_form = form;
        }

        //make enroll and Verify
        public void Run(BiometricFingerPosition fingerEnroll, BioEnrollDevice enrollDevice)
        {
           
            bool bCaptureOK = false;

            // The last argument is a step index. It is 0 before any capture, 1 to 3 with the first
            // three images, and -1 with a null image before the first threshold check.
            m_form.CaptureForEnrollNVerifyDone(true, "Capturing 1 of 3", null, 0);

            // One callback is built here and reused for all four CaptureImage calls, so the form's
            // PDEnrollandVerifyCallback receives feedback during each capture.
            VCOMBiometrics.CaptureCallbackDelegate CaptureForEnrollCallback = new VCOMBiometrics.CaptureCallbackDelegate(m_form.PDEnrollandVerifyCallback);
            uint pDwScore = 0;

            // enroll a template
            Byte[] pEnrollImage = new Byte[5000];
            uint pEnrollImageSize = 0;

            // The image is written into the 5000-byte buffer and its real length into
            // pEnrollImageSize. Match later reads that length, not the buffer size.
            bCaptureOK = m_form.m_vcomBiometrics.CaptureImage(m_form.m_nSelectedSensorID, CaptureForEnrollCallback, pEnrollImage, ref pEnrollImageSize);

            // A cleared stay flag and a failed capture end the run the same way. Invoke runs the
            // delegate on the form's UI thread.
            if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
            {
                m_form.Invoke(m_form.m_DelegateCaptureDone, false);
            }
            else
            {
                m_form.CaptureForEnrollNVerifyDone(bCaptureOK, "Capturing 2 of 3", pEnrollImage, 1);

                // verify it
                Thread.Sleep(1000);   // give some time to user to remove the finger
                Byte[] pVerifyImage = new Byte[5000];

                uint pVerifyImageSize = 0;

                bCaptureOK = m_form.m_vcomBiometrics.CaptureImage(m_form.m_nSelectedSensorID, CaptureForEnrollCallback, pVerifyImage, ref pVerifyImageSize);

                if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                {
                    m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                }
                else
                {
                    m_form.CaptureForEnrollNVerifyDone(bCaptureOK, "Capturing 3 of 3", pVerifyImage, 2);

                    // Only the score written into pDwScore is read from this call.
                    m_form.m_vcomBiometrics.Match(m_form.m_nSelectedSensorID, pEnrollImage, pEnrollImageSize, pVerifyImage, pVerifyImageSize, ref pDwScore);

                    // Checked again after Match so that a cancel during matching still ends the
                    // run. bCaptureOK has not changed since the last capture.
                    if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                    {
                        m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                    }
                    else
                    {
                        // Clear the picture box
                        m_form.CaptureForEnrollNVerifyDone(bCaptureOK, "Capturing 3 of 3", null, -1);

                        // For example, a score of 29999 reports a failed match and ends the run,
                        // while 30000 reports success and goes on to the third capture.
                        if (pDwScore < MatchThreshold)
                        {
                            m_form.Invoke(m_form.m_DelegateMatchDone, false);
                        }
                        else
                        {
                            // Success is reported before the next capture begins, so the form can
                            // show it while the user lifts the finger.
                            m_form.Invoke(m_form.m_DelegateMatchDone, true);

                            Thread.Sleep(1000);   // give some time to user to remove the finger
                            Byte[] pSecondVerifyImage = new Byte[5000];
                            uint pSecondVerifyImageSize = 0;

                            bCaptureOK = m_form.m_vcomBiometrics.CaptureImage(m_form.m_nSelectedSensorID, CaptureForEnrollCallback, pSecondVerifyImage, ref pSecondVerifyImageSize);

                            if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                            {
                                m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                            }
                            else
                            {
                                m_form.CaptureForEnrollNVerifyDone(bCaptureOK, "Place your finger for Verification", pSecondVerifyImage, 3);

                                // This compares the second capture with the third, not with the
                                // first, so every capture is linked to the one before it. The
                                // score starts again from 0, so a match that fails cannot keep the
                                // passing score of the one before.
                                pDwScore = 0;
                                m_form.m_vcomBiometrics.Match(m_form.m_nSelectedSensorID, pVerifyImage, pVerifyImageSize, pSecondVerifyImage, pSecondVerifyImageSize, ref pDwScore);

                                if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                                {
                                    m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                                }
                                else if (pDwScore < MatchThreshold)
                                {
                                    m_form.Invoke(m_form.m_DelegateMatchDone, false);
                                }
                                else
                                {
                                    m_form.Invoke(m_form.m_DelegateMatchDone, true);

                                    Thread.Sleep(1000);   // give some time to user to remove the finger
                                    Byte[] pFinalImage = new Byte[5000];
                                    uint pFinalImageSize = 0;
                                    // The last match writes to its own score variable, which
                                    // starts at 0.
                                    uint pDwVerifyScore = 0;

                                    bCaptureOK = m_form.m_vcomBiometrics.CaptureImage(m_form.m_nSelectedSensorID, CaptureForEnrollCallback, pFinalImage, ref pFinalImageSize);

                                    if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                                    {
                                        m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                                    }
                                    else
                                    {
                                        // The fourth capture is matched against the second, not
                                        // the third, and its result goes to m_DelegateVerifyDone
                                        // instead of m_DelegateMatchDone.
                                        m_form.m_vcomBiometrics.Match(m_form.m_nSelectedSensorID, pVerifyImage, pVerifyImageSize, pFinalImage, pFinalImageSize, ref pDwVerifyScore);

                                        if (m_form.m_bStayInEnrollandVerify == false || bCaptureOK == false)
                                        {
                                            m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                                        }
                                        else if (pDwVerifyScore < MatchThreshold)
                                        {
                                            m_form.Invoke(m_form.m_DelegateVerifyDone, false);
                                        }
                                        else
                                        {
                                            m_form.Invoke(m_form.m_DelegateVerifyDone, true);

                                            // While the form is closing, Run returns here without
                                            // the final Invoke, so no call is sent to a closing
                                            // form.
                                            if (m_form.m_bClosingApp) return;

                                            // A successful verify also ends with
                                            // m_DelegateCaptureDone(false), the same call that the
                                            // cancel and failed-capture paths make.
                                            m_form.Invoke(m_form.m_DelegateCaptureDone, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
