/*
 * Checks IPv4InputBox on the UI thread; the box shows an address as four text fields, IpField1 to
 * IpField4. Each test sets AddressText and reads it back. A field edit is committed by calling the
 * Validating handler directly with a CancelEventArgs, as focus leaving the field would.
 */
using System.ComponentModel;
using System.Windows.Forms;
using BelriBex;
using Xunit;
using static PortalPlugins.Tests.Support.UiThread;

namespace PortalPlugins.Tests.BelriBexTests
{
    public class IPv4InputBoxTests
    {
        /// <summary>
        /// n runs from 1 to 4, left to right.
        /// </summary>
        private static TextBox Field(IPv4InputBox box, int n)
        {
            return (TextBox)Member(box, "IpField" + n);
        }

        [Fact]
        public void AddressTextShowsInTheFourFieldsAndComesBack_UnparsableIsIgnored()
        {
            Do(() =>
            {
                using (var box = new IPv4InputBox())
                {
                    box.AddressText = "192.168.10.7";
                    Assert.Equal(new[] { "192", "168", "10", "7" }, new[] { Field(box, 1).Text, Field(box, 2).Text, Field(box, 3).Text, Field(box, 4).Text });
                    Assert.Equal("192.168.10.7", box.AddressText);

                    // Text that is not an address is ignored: the last address and its fields
                    // stay.
                    box.AddressText = "not an address";
                    Assert.Equal("192.168.10.7", box.AddressText);
                    Assert.Equal("7", Field(box, 4).Text);
                }
            });
        }

        [Fact]
        public void AFieldTypedOver255IsRefusedAndLeavesTheAddress()
        {
            Do(() =>
            {
                using (var box = new IPv4InputBox())
                {
                    box.AddressText = "10.0.0.1";
                    // A value over 255 sets Cancel, and the address keeps its old third part, 0.
                    Field(box, 3).Text = "300";
                    var e = new CancelEventArgs();
                    Member(box, "IpField_Validating", Field(box, 3), e);
                    Assert.True(e.Cancel);
                    Assert.Equal("10.0.0.1", box.AddressText);

                    // A leading zero leaves the field decimal.
                    Field(box, 3).Text = "025";
                    // A fresh CancelEventArgs is used so that Cancel from the refused value is not
                    // carried over.
                    e = new CancelEventArgs();
                    Member(box, "IpField_Validating", Field(box, 3), e);
                    Assert.False(e.Cancel);
                    Assert.Equal("10.0.25.1", box.AddressText);
                }
            });
        }
    }
}
