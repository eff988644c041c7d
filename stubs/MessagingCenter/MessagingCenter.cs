// Stand-in for MAUI's MessagingCenter, which MAUI 10 made internal: a public class of the same
// name, which the compiler takes over the internal one. Each message sent goes to the callbacks
// subscribed to it for that kind of sender.
namespace Microsoft.Maui.Controls;

public static class MessagingCenter
{
    sealed record Subscription(object Subscriber, string Message, Type SenderType, object Source, Action<object> Callback);

    static readonly List<Subscription> subscriptions = new List<Subscription>();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
    {
        lock (subscriptions)
        {
            subscriptions.Add(new Subscription(subscriber, message, typeof(TSender), source, sender => callback((TSender)sender)));
        }
    }

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
    {
        lock (subscriptions)
        {
            subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.SenderType == typeof(TSender));
        }
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class
    {
        List<Subscription> receivers;
        lock (subscriptions)
        {
            receivers = subscriptions.FindAll(s => s.Message == message && s.SenderType == typeof(TSender) && (s.Source == null || s.Source == sender));
        }
        foreach (Subscription s in receivers)
        {
            s.Callback(sender);
        }
    }
}
