// Stand-in for Xam.Plugins.Messaging (not served): no dialer, mail or SMS app here, so each call, mail and SMS prints one line of what would be sent.
using System;

namespace Plugin.Messaging
{
    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }

    public class Messaging
    {
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();

        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();

        public SmsMessenger SmsMessenger { get; } = new SmsMessenger();
    }

    public class PhoneDialer
    {
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number, string name = null)
        {
            Console.WriteLine("Call " + number + (name == null ? "" : " (" + name + ")"));
        }
    }

    public class EmailMessenger
    {
        public void SendEmail(string to, string subject = null, string message = null)
        {
            Console.WriteLine("E-mail to " + to + ", subject " + subject + ": " + message);
        }
    }

    public class SmsMessenger
    {
        public bool CanSendSms => true;

        public void SendSms(string recipient, string message)
        {
            Console.WriteLine("SMS to " + recipient + ": " + message);
        }
    }
}
