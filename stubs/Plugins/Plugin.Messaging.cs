// Stands in for Plugin.Messaging: texts, mails and calls are written to the console.
using System;

namespace Plugin.Messaging
{
    public class SmsMessenger
    {
        /// <summary>
        /// Always true here; the library asks the device whether it can send.
        /// </summary>
        public bool CanSendSms => true;

        public void SendSms(string recipient = null, string message = null) => Console.WriteLine($"[phone] SMS to {recipient}");
    }

    public class EmailMessenger
    {
        public bool CanSendEmail => true;

        public void SendEmail(string to, string subject = null, string message = null) => Console.WriteLine($"[phone] e-mail to {to}");
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null) => Console.WriteLine($"[phone] call {number}");
    }

    public class Messaging
    {
        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();

        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();

        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
