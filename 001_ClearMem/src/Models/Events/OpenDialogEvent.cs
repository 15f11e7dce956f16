/*
 * Prism publish/subscribe event that delivers a Window as its payload to subscribers.
 */
using Prism.Events;
using System.Windows;

namespace ClearMem.Models.Events
{
    public class OpenDialogEvent : PubSubEvent<Window> { }
}
