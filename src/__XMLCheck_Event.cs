/*
 * Lets .NET code subscribe to the XMLCheck object's COM events with ordinary delegates, one
 * add_/remove_ pair per event. Each add_ attaches one handler as its own sink, so adding the same
 * delegate twice makes it run twice. Each remove_ detaches one sink whose delegate equals the one
 * given, and does nothing if none matches. The provider also implements IDisposable, reached by a
 * cast, which unadvises all sinks at once.
 */
namespace CMXMLXC8BF
{
    /// <summary>
    /// The add_/remove_ surface of the XMLCheck object's events. The attribute names the provider
    /// class that the runtime creates over the object to serve this interface.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterface(typeof(__XMLCheck), typeof(__XMLCheck_EventProvider))]
    public interface __XMLCheck_Event
    {
        /// <summary>
        /// The tests show the first add_ looks up the connection point and that a failed lookup
        /// throws out of add_ before anything is advised.
        /// </summary>
        void add_UpdateProgress(__XMLCheck_UpdateProgressEventHandler eventHandler);

        void remove_UpdateProgress(__XMLCheck_UpdateProgressEventHandler eventHandler);

        void add_UpdateStatus(__XMLCheck_UpdateStatusEventHandler eventHandler);

        void remove_UpdateStatus(__XMLCheck_UpdateStatusEventHandler eventHandler);

        void add_Finish(__XMLCheck_FinishEventHandler eventHandler);

        void remove_Finish(__XMLCheck_FinishEventHandler eventHandler);

        void add_Jump(__XMLCheck_JumpEventHandler eventHandler);

        void remove_Jump(__XMLCheck_JumpEventHandler eventHandler);

        void add_ListHide(__XMLCheck_ListHideEventHandler eventHandler);

        void remove_ListHide(__XMLCheck_ListHideEventHandler eventHandler);

        void add_StartDataCheck(__XMLCheck_StartDataCheckEventHandler eventHandler);

        void remove_StartDataCheck(__XMLCheck_StartDataCheckEventHandler eventHandler);

        void add_SelectStandard(__XMLCheck_SelectStandardEventHandler eventHandler);

        void remove_SelectStandard(__XMLCheck_SelectStandardEventHandler eventHandler);

        void add_SelectStandardDesign(__XMLCheck_SelectStandardDesignEventHandler eventHandler);

        void remove_SelectStandardDesign(__XMLCheck_SelectStandardDesignEventHandler eventHandler);
    }
}
