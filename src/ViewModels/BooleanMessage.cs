using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RENVIREL.ViewModels
{
    /// <summary>
    /// The "BooleanMessage" that a My News step sends to the home page when it is done. The token
    /// is the sending view model's type name (NewsGetStartedVM, NewsInterestVM, NewsConfigurationVM).
    /// </summary>
    public sealed class BooleanMessage : ValueChangedMessage<bool>
    {
        public BooleanMessage(bool value) : base(value) { }
    }
}
