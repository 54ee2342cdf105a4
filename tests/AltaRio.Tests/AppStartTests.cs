/*
 * Runs the program from its real entry point through App.Start, feeding scripted clicks and typed
 * text to the licence gate's registration and activation forms, and checks the window, sheet and
 * alert lines it prints. Each "1" after a button click is the input line read while the alert
 * raised by that click is showing.
 */
using Xunit;

namespace AltaRio.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void StartMeetsTheLicenceGateAndRegistrationShowsTheServersRefusal()
        {
            // The first register click has the name fields empty, the second has both names but an
            // email with nothing after the @, and the third has a full email; each asserted alert
            // matches one of these three clicks.
            string output = App.Start(
                "click RegistrationAgreeCheckbox",
                "click RegistrationRegisterButton", "1",
                "type RegistrationFirstNameTextField Ann",
                "type RegistrationLastNameTextField Lee",
                "type RegistrationEmailTextField ann@",
                "click RegistrationRegisterButton", "1",
                "type RegistrationEmailTextField ann@example.com",
                "click RegistrationRegisterButton", "1");

            Assert.Contains("[window] AltaRio v1.0 | Checking License", output);
            Assert.Contains("[sheet] Registration", output);
            Assert.Contains("[alert] Registration Error | Please enter a first name! | ok", output);
            Assert.Contains("[alert] Registration Error | Please enter a valid Email Address! | ok", output);
            // Only the title of the refusal is pinned, because the text after the bar comes from
            // the server's reply.
            Assert.Contains("[alert] Registration Refused |", output);
        }

        [Fact]
        public void ActivationChecksTheSerialThenShowsTheServersRefusal()
        {
            // The serial is typed first as five characters and then as 45, so the first click
            // fails the local serial check and the second passes it and is refused by the server
            // with the longer message.
            string output = App.Start(
                "click ActivateAgreeCheckbox",
                "type ActivationFirstNameTextField Ann",
                "type ActivationLastNameTextField Lee",
                "type ActivationEmailTextField ann@example.com",
                "type RegistrationSerialNumberTextField SHORT",
                "click RegistrationActivateButton", "1",
                "type RegistrationSerialNumberTextField " + new string('A', 45),
                "click RegistrationActivateButton", "1");

            Assert.Contains("[alert] Activation Error | Please enter a valid serial number! | ok", output);
            Assert.Contains("[alert] Activation Error | The serial number you have entered is invalid. Please check it and try again. | ok", output);
        }
    }
}
