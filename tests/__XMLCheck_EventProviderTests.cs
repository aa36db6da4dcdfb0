/*
 * Checks the event provider against the XMLCheck object from the Stubs namespace, which exposes
 * its advised sinks, its connection point's reference count and how often FindConnectionPoint
 * succeeded. Each test creates the provider through the event interface's attribute, attaches
 * handlers and fires events with Raise. It then asserts which handlers ran and with which
 * arguments, how many sinks remain, and that References returns to 1 once nothing is attached.
 * Finds shows whether a later add_ looked the connection point up again. One case uses a container
 * without the connection point to check the error path.
 */
using Xunit;

namespace CMXMLXC8BF.Tests
{
    // Every test leaves its provider with no handler attached: under Mono, a provider finalized after
    // its connection point's wrapper would abort the process.
    public class __XMLCheck_EventProviderTests
    {
        /// <summary>
        /// Expected ErrorCode of the exception add_ lets through when the container reports no
        /// connection point.
        /// </summary>
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        /// <summary>
        /// Creates the provider as the runtime does: through the event interface's attribute.
        /// </summary>
        private static __XMLCheck_Event CreateProvider(object source)
        {
            // GetCustomAttribute reads the ComEventInterface attribute, whose EventProvider names
            // the provider type to build over the source.
            var attribute = (System.Runtime.InteropServices.ComEventInterfaceAttribute)System.Attribute.GetCustomAttribute(
                typeof(__XMLCheck_Event), typeof(System.Runtime.InteropServices.ComEventInterfaceAttribute));
            return (__XMLCheck_Event)System.Activator.CreateInstance(attribute.EventProvider, source);
        }

        [Fact]
        public void EachHandlerReceivesItsOwnEventWithItsArguments()
        {
            var xmlCheck = new Stubs.XMLCheck();
            var events = CreateProvider(xmlCheck);
            // The list records every call in order, so a sink forwarding the wrong event would add
            // an extra entry and fail the Equal below.
            var received = new System.Collections.Generic.List<string>();
            __XMLCheck_UpdateProgressEventHandler onUpdateProgress = value => received.Add("UpdateProgress " + value);
            __XMLCheck_UpdateStatusEventHandler onUpdateStatus = status => received.Add("UpdateStatus " + status);
            __XMLCheck_FinishEventHandler onFinish = () => received.Add("Finish");
            __XMLCheck_JumpEventHandler onJump = target => received.Add("Jump " + target);
            __XMLCheck_ListHideEventHandler onListHide = () => received.Add("ListHide");
            __XMLCheck_StartDataCheckEventHandler onStartDataCheck = () => received.Add("StartDataCheck");
            __XMLCheck_SelectStandardEventHandler onSelectStandard = () => received.Add("SelectStandard");
            __XMLCheck_SelectStandardDesignEventHandler onSelectStandardDesign = () => received.Add("SelectStandardDesign");
            events.add_UpdateProgress(onUpdateProgress);
            events.add_UpdateStatus(onUpdateStatus);
            events.add_Finish(onFinish);
            events.add_Jump(onJump);
            events.add_ListHide(onListHide);
            events.add_StartDataCheck(onStartDataCheck);
            events.add_SelectStandard(onSelectStandard);
            events.add_SelectStandardDesign(onSelectStandardDesign);

            xmlCheck.Raise(sink => sink.UpdateProgress(37));
            xmlCheck.Raise(sink => sink.UpdateStatus("valid"));
            xmlCheck.Raise(sink => sink.Finish());
            xmlCheck.Raise(sink => sink.Jump("/doc/item[2]"));
            xmlCheck.Raise(sink => sink.ListHide());
            xmlCheck.Raise(sink => sink.StartDataCheck());
            xmlCheck.Raise(sink => sink.SelectStandard());
            xmlCheck.Raise(sink => sink.SelectStandardDesign());

            Assert.Equal(new[]
                         {
                             "UpdateProgress 37", "UpdateStatus valid", "Finish", "Jump /doc/item[2]", "ListHide",
                             "StartDataCheck", "SelectStandard", "SelectStandardDesign"
                         }, received);
            // Every handler is removed so no sink outlives the test, and the following Empty check
            // proves each remove unadvised its own sink.
            events.remove_UpdateProgress(onUpdateProgress);
            events.remove_UpdateStatus(onUpdateStatus);
            events.remove_Finish(onFinish);
            events.remove_Jump(onJump);
            events.remove_ListHide(onListHide);
            events.remove_StartDataCheck(onStartDataCheck);
            events.remove_SelectStandard(onSelectStandard);
            events.remove_SelectStandardDesign(onSelectStandardDesign);
            Assert.Empty(xmlCheck.Sinks);
        }

        [Fact]
        public void RemovingTheLastHandlerReleasesTheConnectionPointAndTheNextAddConnectsAgain()
        {
            var xmlCheck = new Stubs.XMLCheck();
            var events = CreateProvider(xmlCheck);
            var first = new System.Collections.Generic.List<int>();
            var second = new System.Collections.Generic.List<int>();
            // Two distinct delegates let remove_ tell the two sinks apart even though both handle
            // UpdateProgress.
            __XMLCheck_UpdateProgressEventHandler onFirst = first.Add;
            __XMLCheck_UpdateProgressEventHandler onSecond = second.Add;
            events.add_UpdateProgress(onFirst);
            events.add_UpdateProgress(onSecond);

            // With onSecond still attached, Raise(1) must reach only the second list.
            events.remove_UpdateProgress(onFirst);
            xmlCheck.Raise(sink => sink.UpdateProgress(1));
            Assert.Empty(first);
            Assert.Equal(new[] { 1 }, second);

            events.remove_UpdateProgress(onSecond);
            Assert.Empty(xmlCheck.Sinks);
            // After the last remove the connection point's count is back to the object's own 1, so
            // the provider holds no reference to it.
            Assert.Equal(1, xmlCheck.References);

            events.add_UpdateProgress(onSecond);
            // Finds is 2 because this add_ had to look the connection point up again after the
            // provider let it go.
            Assert.Equal(2, xmlCheck.Finds);
            xmlCheck.Raise(sink => sink.UpdateProgress(2));
            Assert.Equal(new[] { 1, 2 }, second);
            // Detaches the last handler so the test leaves nothing attached.
            events.remove_UpdateProgress(onSecond);
        }

        [Fact]
        public void SubscriptionRulesAndErrors()
        {
            var xmlCheck = new Stubs.XMLCheck();
            var events = CreateProvider(xmlCheck);
            var calls = 0;
            __XMLCheck_FinishEventHandler onFinish = () => calls++;

            // Removing what isn't attached changes nothing: before any add, a delegate that matches
            // no sink, and a remove_ of another event than the sinks were made for.
            events.remove_Finish(onFinish);
            // Adding the same delegate twice makes two sinks, as the count of 2 below confirms.
            events.add_Finish(onFinish);
            events.add_Finish(onFinish);
            // A separate lambda compiles to its own method, so it equals neither attached delegate
            // and nothing is removed.
            events.remove_Finish(() => calls++);
            // No sink was made for ListHide, so this remove finds nothing.
            events.remove_ListHide(() => calls++);
            Assert.Equal(2, xmlCheck.Sinks.Count);

            // A handler added twice runs twice and needs two removes.
            xmlCheck.Raise(sink => sink.Finish());
            // One Raise reaches both sinks, so the counter goes from 0 to 2.
            Assert.Equal(2, calls);
            // Each remove takes off only one of the two matching sinks.
            events.remove_Finish(onFinish);
            Assert.Single(xmlCheck.Sinks);
            events.remove_Finish(onFinish);
            Assert.Empty(xmlCheck.Sinks);
            Assert.Equal(1, xmlCheck.References);

            // An object without the __XMLCheck connection point makes add_ throw before anything is
            // advised, and leaves the provider unconnected.
            var unconnected = CreateProvider(new WithoutConnectionPoints());
            // The container's COMException passes out of add_ unchanged, keeping its error code.
            var error = Assert.Throws<System.Runtime.InteropServices.COMException>(() => unconnected.add_Finish(onFinish));
            Assert.Equal(CONNECT_E_NOCONNECTION, error.ErrorCode);
            // Removing from a provider that never connected must not throw; the test would fail if
            // it did.
            unconnected.remove_Finish(onFinish);
        }

        [Fact]
        public void DisposeUnadvisesEveryHandlerAndReleasesTheConnectionPoint()
        {
            var xmlCheck = new Stubs.XMLCheck();
            var events = CreateProvider(xmlCheck);
            var calls = 0;
            // onJump is kept so it can be added again after Dispose; the ListHide lambda can only
            // be detached by Dispose.
            __XMLCheck_JumpEventHandler onJump = target => calls++;
            events.add_Jump(onJump);
            events.add_ListHide(() => calls++);

            ((System.IDisposable)events).Dispose();
            // Dispose removed both sinks and released the connection point, so the raises below
            // reach no handler and calls stays 0.
            Assert.Empty(xmlCheck.Sinks);
            Assert.Equal(1, xmlCheck.References);
            xmlCheck.Raise(sink => sink.Jump("/doc"));
            xmlCheck.Raise(sink => sink.ListHide());
            Assert.Equal(0, calls);

            events.add_Jump(onJump);
            // The provider stays usable after Dispose, and this add_ looks the connection point up
            // a second time.
            Assert.Equal(2, xmlCheck.Finds);
            events.remove_Jump(onJump);
        }

        /// <summary>
        /// A container whose FindConnectionPoint fails with CONNECT_E_NOCONNECTION for any IID.
        /// </summary>
        private sealed class WithoutConnectionPoints : System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
        {
            public void FindConnectionPoint(ref System.Guid riid, out System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP)
            {
                throw new System.Runtime.InteropServices.COMException(null, CONNECT_E_NOCONNECTION);
            }

            public void EnumConnectionPoints(out System.Runtime.InteropServices.ComTypes.IEnumConnectionPoints ppEnum)
            {
                throw new System.NotImplementedException();
            }
        }
    }
}
