/*
 * Attaches a console handler to each of the XMLCheck object's eight events through the event
 * provider, then fires every event on the object so each handler prints one line. It then detaches
 * the UpdateStatus handler and fires that event again to show nothing arrives. Finally it disposes
 * the provider and prints how many sinks the object still holds. The provider is created the same
 * way the tests create it, so the printed output follows the behaviour the tests assert.
 */
namespace CMXMLXC8BF.Example
{
    internal static class Program
    {
        private static void Main()
        {
            // The runtime's part: find the provider class through the event interface's attribute
            // and create it over the XMLCheck object.
            var attribute = (System.Runtime.InteropServices.ComEventInterfaceAttribute)System.Attribute.GetCustomAttribute(
                typeof(__XMLCheck_Event), typeof(System.Runtime.InteropServices.ComEventInterfaceAttribute));
            var xmlCheck = new Stubs.XMLCheck();
            // CreateInstance calls the provider type's constructor that takes the source object,
            // here the XMLCheck instance whose connection point the provider will use.
            var events = (__XMLCheck_Event)System.Activator.CreateInstance(attribute.EventProvider, xmlCheck);

            // Kept in a variable because remove_UpdateStatus must get the same delegate; a newly
            // written lambda equals no attached handler and removes nothing.
            __XMLCheck_UpdateStatusEventHandler onStatus = status => System.Console.WriteLine("UpdateStatus(\"" + status + "\")");
            events.add_UpdateProgress(value => System.Console.WriteLine("UpdateProgress(" + value + ")"));
            events.add_UpdateStatus(onStatus);
            events.add_Finish(() => System.Console.WriteLine("Finish()"));
            events.add_Jump(target => System.Console.WriteLine("Jump(\"" + target + "\")"));
            events.add_ListHide(() => System.Console.WriteLine("ListHide()"));
            events.add_StartDataCheck(() => System.Console.WriteLine("StartDataCheck()"));
            events.add_SelectStandard(() => System.Console.WriteLine("SelectStandard()"));
            events.add_SelectStandardDesign(() => System.Console.WriteLine("SelectStandardDesign()"));
            // Each add_ advises one sink, so with one handler per event this prints 8.
            System.Console.WriteLine(xmlCheck.Sinks.Count + " handlers advised; the XMLCheck object fires each event:");

            // Raise calls the event on all eight sinks, but only the sink made for that event has
            // a delegate set, so each Raise prints exactly one line.
            xmlCheck.Raise(sink => sink.UpdateProgress(42));
            xmlCheck.Raise(sink => sink.UpdateStatus("checking"));
            xmlCheck.Raise(sink => sink.Finish());
            xmlCheck.Raise(sink => sink.Jump("/root/item[3]"));
            xmlCheck.Raise(sink => sink.ListHide());
            xmlCheck.Raise(sink => sink.StartDataCheck());
            xmlCheck.Raise(sink => sink.SelectStandard());
            xmlCheck.Raise(sink => sink.SelectStandardDesign());

            events.remove_UpdateStatus(onStatus);
            System.Console.WriteLine("UpdateStatus handler removed; firing UpdateStatus again (nothing should arrive):");
            // The UpdateStatus sink is gone and the other sinks have no UpdateStatus delegate, so
            // this prints nothing.
            xmlCheck.Raise(sink => sink.UpdateStatus("after remove"));

            ((System.IDisposable)events).Dispose();
            // Dispose unadvises every remaining sink, so the count printed here is 0.
            System.Console.WriteLine("Disposed; the XMLCheck object holds " + xmlCheck.Sinks.Count + " sinks.");
        }
    }
}
