// Stand-in for the XMLCheck COM object, which has no server on these machines. It is a connection
// point container with one connection point for __XMLCheck. That connection point is a native COM
// object built here from a vtable of delegates, so the provider gets a real runtime-callable wrapper
// and its Marshal.ReleaseComObject calls run for real.
namespace CMXMLXC8BF.Stubs
{
    public sealed class XMLCheck : System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private delegate int QueryInterfaceSlot(System.IntPtr self, System.IntPtr riid, out System.IntPtr ppv);
        private delegate int CountSlot(System.IntPtr self);
        private delegate int AdviseSlot(System.IntPtr self, System.IntPtr pUnkSink, out int pdwCookie);
        private delegate int UnadviseSlot(System.IntPtr self, int dwCookie);
        private delegate int NotImplementedSlot(System.IntPtr self, System.IntPtr arg);

        // The delegates behind the vtable, kept here so that the garbage collector leaves them be.
        private readonly System.Delegate[] m_Slots;
        private readonly System.IntPtr m_ConnectionPoint;
        // Keyed by cookie: cookies only grow, so this order is advise order.
        private readonly System.Collections.Generic.SortedDictionary<int, __XMLCheck> m_Sinks =
            new System.Collections.Generic.SortedDictionary<int, __XMLCheck>();
        private int m_LastCookie;

        public XMLCheck()
        {
            NotImplementedSlot notImplemented = (self, arg) => E_NOTIMPL;
            // IConnectionPoint's slots in order: IUnknown's three, then GetConnectionInterface,
            // GetConnectionPointContainer, Advise, Unadvise and EnumConnections.
            m_Slots = new System.Delegate[]
            {
                new QueryInterfaceSlot(QueryInterface), new CountSlot(AddRef), new CountSlot(Release),
                notImplemented, notImplemented, new AdviseSlot(Advise), new UnadviseSlot(Unadvise), notImplemented
            };
            var vtable = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.IntPtr.Size * m_Slots.Length);
            for (var i = 0; i < m_Slots.Length; i++)
                System.Runtime.InteropServices.Marshal.WriteIntPtr(vtable, i * System.IntPtr.Size,
                    System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(m_Slots[i]));
            m_ConnectionPoint = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.IntPtr.Size);
            System.Runtime.InteropServices.Marshal.WriteIntPtr(m_ConnectionPoint, vtable);
        }

        public System.Collections.Generic.ICollection<__XMLCheck> Sinks => m_Sinks.Values;

        /// <summary>
        /// The connection point's reference count. It starts at the stand-in's own 1.
        /// </summary>
        public int References { get; private set; } = 1;

        public int Finds { get; private set; }

        /// <summary>
        /// Fires an event the way the COM object does: calls it on every advised sink.
        /// </summary>
        public void Raise(System.Action<__XMLCheck> call)
        {
            foreach (var sink in m_Sinks.Values)
                call(sink);
        }

        public void FindConnectionPoint(ref System.Guid riid, out System.Runtime.InteropServices.ComTypes.IConnectionPoint ppCP)
        {
            if (riid != typeof(__XMLCheck).GUID)
                throw new System.Runtime.InteropServices.COMException("XMLCheck has no connection point for " + riid, CONNECT_E_NOCONNECTION);
            ppCP = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(m_ConnectionPoint);
            Finds++;
        }

        public void EnumConnectionPoints(out System.Runtime.InteropServices.ComTypes.IEnumConnectionPoints ppEnum)
        {
            throw new System.NotImplementedException();
        }

        private int QueryInterface(System.IntPtr self, System.IntPtr riid, out System.IntPtr ppv)
        {
            ppv = self;
            References++;
            return 0;
        }

        private int AddRef(System.IntPtr self)
        {
            return ++References;
        }

        private int Release(System.IntPtr self)
        {
            return --References;
        }

        private int Advise(System.IntPtr self, System.IntPtr pUnkSink, out int pdwCookie)
        {
            pdwCookie = ++m_LastCookie;
            m_Sinks.Add(pdwCookie, (__XMLCheck)System.Runtime.InteropServices.Marshal.GetObjectForIUnknown(pUnkSink));
            return 0;
        }

        private int Unadvise(System.IntPtr self, int dwCookie)
        {
            return m_Sinks.Remove(dwCookie) ? 0 : CONNECT_E_NOCONNECTION;
        }
    }
}
