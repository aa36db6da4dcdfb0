/*
 * Receives the XMLCheck object's event calls and forwards each one to whichever delegate field is
 * set. The connection point calls a method on every advised sink. The method for the sink's own
 * event invokes the stored delegate with the same arguments, and every other method finds its
 * field null and returns. All fields are public so the provider can fill in one delegate and the
 * cookie after creating the sink.
 */
namespace CMXMLXC8BF
{
    /// <summary>
    /// One sink per Advise call. The provider sets one delegate field only, so each sink passes on
    /// the one event it was made for and ignores the others.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class __XMLCheck_SinkHelper : __XMLCheck
    {
        /// <summary>
        /// The cookie that identifies this sink to the connection point; Unadvise finds a sink only
        /// by its cookie.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// All but one of these fields stay null in a given sink.
        /// </summary>
        public __XMLCheck_UpdateProgressEventHandler m_UpdateProgressDelegate;
        public __XMLCheck_UpdateStatusEventHandler m_UpdateStatusDelegate;
        public __XMLCheck_FinishEventHandler m_FinishDelegate;
        public __XMLCheck_JumpEventHandler m_JumpDelegate;
        public __XMLCheck_ListHideEventHandler m_ListHideDelegate;
        public __XMLCheck_StartDataCheckEventHandler m_StartDataCheckDelegate;
        public __XMLCheck_SelectStandardEventHandler m_SelectStandardDelegate;
        public __XMLCheck_SelectStandardDesignEventHandler m_SelectStandardDesignDelegate;

        public void UpdateProgress(int value)
        {
            // A null field is normal, since the sink was made for another event; the call is then
            // dropped instead of raising NullReferenceException.
            if (m_UpdateProgressDelegate != null)
                m_UpdateProgressDelegate(value);
        }

        public void UpdateStatus(string status)
        {
            if (m_UpdateStatusDelegate != null)
                m_UpdateStatusDelegate(status);
        }

        public void Finish()
        {
            if (m_FinishDelegate != null)
                m_FinishDelegate();
        }

        public void Jump(string target)
        {
            if (m_JumpDelegate != null)
                m_JumpDelegate(target);
        }

        public void ListHide()
        {
            if (m_ListHideDelegate != null)
                m_ListHideDelegate();
        }

        public void StartDataCheck()
        {
            if (m_StartDataCheckDelegate != null)
                m_StartDataCheckDelegate();
        }

        public void SelectStandard()
        {
            if (m_SelectStandardDelegate != null)
                m_SelectStandardDelegate();
        }

        public void SelectStandardDesign()
        {
            if (m_SelectStandardDesignDelegate != null)
                m_SelectStandardDesignDelegate();
        }
    }
}
