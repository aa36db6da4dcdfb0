/*
 * Connects .NET delegates to the COM events of the object passed to the constructor, through that
 * object's connection point for the __XMLCheck interface. Each add_ method wraps one handler in a
 * new __XMLCheck_SinkHelper, advises it on the connection point and keeps it in a list together
 * with its cookie. Each remove_ method finds the first sink holding an equal delegate, unadvises
 * it, and releases the connection point once the list is empty, so the next add_ reconnects
 * through Init. All methods share the connection point and sink list under lock (this), and
 * Dispose or the finalizer unadvises whatever sinks remain.
 */
namespace CMXMLXC8BF
{
    /// <summary>
    /// The class has seven add_/remove_ pairs, one per event, that differ only in which delegate
    /// field of the sink they set or compare; a change to one pair's logic usually has to be made
    /// in all seven.
    /// </summary>
    internal sealed class __XMLCheck_EventProvider : __XMLCheck_Event, System.IDisposable
    {
        /// <summary>
        /// Set only by the constructor and read only by Init, which asks it for the connection
        /// point again whenever the previous one was released.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink per add_ call, in the order they were added. It is null before the first
        /// add_ and again after the last sink is removed, and it is always non-null while
        /// m_ConnectionPoint is non-null, because Init sets both and the release steps clear both.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// A null value means "not connected", and the add_ methods use it as the signal to call
        /// Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs only under the lock taken by an add_ method and only when m_ConnectionPoint is
        /// null. It looks up the connection point by the GUID of the __XMLCheck type and starts a
        /// fresh, empty sink list. If the lookup throws, neither field is set and the calling add_
        /// fails before advising anything.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint;
            System.Guid tempGuid = typeof(__XMLCheck).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref tempGuid, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public void add_UpdateProgress(__XMLCheck_UpdateProgressEventHandler eventHandler)
        {
            // The sink is created outside the lock, and each call gets its own sink, so adding the
            // same handler twice advises two sinks with two cookies.
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                // This connects lazily, both on the very first add_ and on the first add_ after
                // the last remove_ released the connection.
                if (m_ConnectionPoint == null)
                    Init();
                // Advise registers the sink with the COM source and returns its cookie. If Advise
                // throws, the sink is never added to the list, so the list only holds sinks that
                // were actually advised.
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                // This is the only delegate field that this method sets on the sink, and it is the
                // field remove_UpdateProgress later compares against.
                tempEventSinkHelper.m_UpdateProgressDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// Searches the list from index 0 and removes only the first sink whose delegate is equal,
        /// so a handler added twice needs two calls to remove. A handler that was never added
        /// leaves everything unchanged.
        /// </summary>
        public void remove_UpdateProgress(__XMLCheck_UpdateProgressEventHandler eventHandler)
        {
            lock (this)
            {
                // The list is null when nothing was ever added or the last sink was already
                // removed; in either case removing is a no-op.
                if (m_aEventSinkHelpers != null)
                {
                    // The count is taken before anything is removed. The loop stops with break
                    // right after RemoveAt, so it never reads past the shortened list.
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate equality compares the target and the method, so a new delegate
                        // for the same instance method matches the one that was added. The null
                        // check skips sinks that belong to the other events.
                        if (tempEventSinkHelper.m_UpdateProgressDelegate != null &&
                            tempEventSinkHelper.m_UpdateProgressDelegate.Equals(eventHandler))
                        {
                            // The sink leaves the list before Unadvise runs; if Unadvise throws,
                            // the sink stays out of the list and the connection point is not
                            // released.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            // tempCount is the count from before the removal, so a value of 1
                            // means the list is now empty. For example, with sinks [UpdateProgress
                            // A, Finish B], remove_Finish(B) sees 2 and keeps the connection; a
                            // later remove_UpdateProgress(A) sees 1 and releases it.
                            if (tempCount <= 1)
                            {
                                // Releasing the runtime wrapper and nulling both fields returns
                                // the provider to its unconnected state, so the next add_ calls
                                // Init again.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same as add_UpdateProgress, but the sink carries the handler in
        /// m_UpdateStatusDelegate.
        /// </summary>
        public void add_UpdateStatus(__XMLCheck_UpdateStatusEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                // Only this field is set here; remove_UpdateStatus finds the sink by comparing it.
                tempEventSinkHelper.m_UpdateStatusDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// This works like remove_UpdateProgress, matching sinks by m_UpdateStatusDelegate.
        /// </summary>
        public void remove_UpdateStatus(__XMLCheck_UpdateStatusEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_UpdateStatusDelegate != null &&
                            tempEventSinkHelper.m_UpdateStatusDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_FinishDelegate.
        /// </summary>
        public void add_Finish(__XMLCheck_FinishEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_FinishDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// With sinks [Finish A, Finish A] from two adds of one handler, the first call removes
        /// index 0 and keeps the connection because the count was 2; a second call sees a count of
        /// 1 and releases it.
        /// </summary>
        public void remove_Finish(__XMLCheck_FinishEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_FinishDelegate != null &&
                            tempEventSinkHelper.m_FinishDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_JumpDelegate.
        /// </summary>
        public void add_Jump(__XMLCheck_JumpEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_JumpDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// Sinks advised for other events have m_JumpDelegate unset, so the null test below is what
        /// lets this loop step past them.
        /// </summary>
        public void remove_Jump(__XMLCheck_JumpEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_JumpDelegate != null &&
                            tempEventSinkHelper.m_JumpDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_ListHideDelegate.
        /// </summary>
        public void add_ListHide(__XMLCheck_ListHideEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_ListHideDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// This works like the other remove_ methods, matching on m_ListHideDelegate. The release
        /// step depends on the total count of sinks across all events, not only ListHide sinks.
        /// </summary>
        public void remove_ListHide(__XMLCheck_ListHideEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_ListHideDelegate != null &&
                            tempEventSinkHelper.m_ListHideDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_StartDataCheckDelegate.
        /// </summary>
        public void add_StartDataCheck(__XMLCheck_StartDataCheckEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_StartDataCheckDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// This works like the other remove_ methods, matching on m_StartDataCheckDelegate.
        /// </summary>
        public void remove_StartDataCheck(__XMLCheck_StartDataCheckEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_StartDataCheckDelegate != null &&
                            tempEventSinkHelper.m_StartDataCheckDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_SelectStandardDelegate.
        /// </summary>
        public void add_SelectStandard(__XMLCheck_SelectStandardEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_SelectStandardDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// This works like the other remove_ methods, matching on m_SelectStandardDelegate.
        /// </summary>
        public void remove_SelectStandard(__XMLCheck_SelectStandardEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_SelectStandardDelegate != null &&
                            tempEventSinkHelper.m_SelectStandardDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is the same pattern, storing the handler in m_SelectStandardDesignDelegate.
        /// </summary>
        public void add_SelectStandardDesign(__XMLCheck_SelectStandardDesignEventHandler eventHandler)
        {
            var tempEventSinkHelper = new __XMLCheck_SinkHelper();
            var tempCookie = 0;
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    Init();
                m_ConnectionPoint.Advise(tempEventSinkHelper, out tempCookie);
                tempEventSinkHelper.m_dwCookie = tempCookie;
                tempEventSinkHelper.m_SelectStandardDesignDelegate = eventHandler;
                m_aEventSinkHelpers.Add(tempEventSinkHelper);
            }
        }

        /// <summary>
        /// This works like the other remove_ methods, matching on m_SelectStandardDesignDelegate.
        /// </summary>
        public void remove_SelectStandardDesign(__XMLCheck_SelectStandardDesignEventHandler eventHandler)
        {
            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    var tempCount = m_aEventSinkHelpers.Count;
                    for (var i = 0; i < tempCount; i++)
                    {
                        var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                        if (tempEventSinkHelper.m_SelectStandardDesignDelegate != null &&
                            tempEventSinkHelper.m_SelectStandardDesignDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                            if (tempCount <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The constructor only casts and stores the object; no connection point is requested until
        /// the first add_. An object that does not implement IConnectionPointContainer makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public __XMLCheck_EventProvider(object obj)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)obj;
        }

        /// <summary>
        /// Unadvises every sink still attached and releases the connection point, as the remove_
        /// methods do after the last sink, so that a later add_ connects afresh. Dispose calls it
        /// through object.Finalize.
        /// </summary>
        ~__XMLCheck_EventProvider()
        {
            // At exit Mono finalizes every object; the connection point's wrapper may be gone, and a
            // call through it would abort the process.
            if (System.Environment.HasShutdownStarted)
                return;
            // The cleanup unadvises each cookie in list order and then releases the connection
            // point, leaving both fields null just as the last remove_ would.
            try
            {
                lock (this)
                {
                    if (m_ConnectionPoint != null)
                    {
                        // The list can be read without a null check here because it is non-null
                        // whenever m_ConnectionPoint is.
                        var tempCount = m_aEventSinkHelpers.Count;
                        for (var i = 0; i < tempCount; i++)
                        {
                            var tempEventSinkHelper = (__XMLCheck_SinkHelper)m_aEventSinkHelpers[i];
                            m_ConnectionPoint.Unadvise(tempEventSinkHelper.m_dwCookie);
                        }
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                        m_ConnectionPoint = null;
                        m_aEventSinkHelpers = null;
                    }
                }
            }
            // A finalizer must not throw: the garbage collector also runs it for a provider that was
            // never disposed.
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The cleanup runs now, on the caller's thread and under the same lock as add_ and
        /// remove_. Calling Dispose a second time finds m_ConnectionPoint null and does nothing.
        /// </summary>
        public void Dispose()
        {
            // The reflected call dispatches to the destructor above, and because that body catches
            // every exception, Invoke does not surface a failed Unadvise.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // The garbage collector no longer finalizes this instance after Dispose, while an add_
            // made afterwards still reconnects through Init.
            System.GC.SuppressFinalize(this);
        }
    }
}
