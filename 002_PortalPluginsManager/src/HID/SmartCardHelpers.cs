/*
 * Holds the card status values returned by the printer and encoder code, turns each one into
 * display text, and lists PC/SC readers. Before listing, it checks that the Windows Smart Card
 * service (SCardSvr) is running. Listing returns null when the service is not running or a step
 * throws. It returns an empty list when no wrapper is given.
 */
using System;
using System.Collections.Generic;
using Fargo;
using Fargo.PrinterSDK;
using System.ServiceProcess;
using PortalPluginsManager.winscard;

namespace PortalPluginsManager.HID
{
    public class SmartCardHelpers
    {
        /// <summary>
        /// NoCard is the first member, so a default CardStatus is NoCard, which displays as
        /// "Waiting for Status...".
        /// </summary>
        public enum CardStatus
        {
            NoCard,
            CardFeeding,
            CardDockedOk,
            CardConnecting,
            CardConnected,
            CardDisconnecting,
            CardDisconnected,
            CardEjecting,
            CardHasError,
            CardFeedError,
            CardPrinting,
        }

        /// <summary>
        /// Any value outside the declared members, such as a cast integer, falls to the default and
        /// displays as "(Unknown)".
        /// </summary>
        public static string UpdateCardStatusText(CardStatus currentStatus)
        {
            string statusText = "(Unknown)";

            switch (currentStatus)
            {
                case CardStatus.NoCard:
                    statusText = "Waiting for Status...";
                    break;
                case CardStatus.CardFeeding:
                    statusText = "Card Feeding";
                    break;
                case CardStatus.CardDockedOk:
                    statusText = "Card Docked";
                    break;
                case CardStatus.CardConnecting:
                    statusText = "Card Connecting";
                    break;
                case CardStatus.CardConnected:
                    statusText = "Card Connected";
                    break;
                case CardStatus.CardDisconnecting:
                    statusText = "Card Disconnecting";
                    break;
                case CardStatus.CardDisconnected:
                    statusText = "Card Disconnected";
                    break;
                case CardStatus.CardEjecting:
                    statusText = "Card Ejecting";
                    break;
                case CardStatus.CardHasError:
                    statusText = "Card Error";
                    break;
                case CardStatus.CardFeedError:
                    statusText = "Card Feed Error";
                    break;
                case CardStatus.CardPrinting:
                    statusText = "Card Printing";
                    break;
                default:
                    statusText = "(Unknown)";
                    break;
            }

            return statusText;
        }

        /// <summary>
        /// Returns true only when the "SCardSvr" service is running. ServiceController.Status
        /// throws InvalidOperationException when no such service is installed, and this method does
        /// not catch it.
        /// </summary>
        public static bool DoesSCServiceExist()
        {
            using (ServiceController sc = new ServiceController("SCardSvr"))
            {
                return sc.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// Returns null when the service is not running, when GetReaderList throws, or when the
        /// service check itself throws; a null scWrapper gives an empty list.
        /// </summary>
        public static List<String> GetPCSCReaders(SCardWrapper scWrapper)
        {
            try
            {
                List<String> ReadersFound = new List<string>();
                if (DoesSCServiceExist())
                {
                    try
                    {
                        if (scWrapper != null)
                        {
                            ReadersFound = scWrapper.GetReaderList();
                        }
                    }
                    catch
                    {
                        ReadersFound = null;
                    }
                }
                else
                {
                    ReadersFound = null;
                }
                return ReadersFound;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
