namespace CMXMLXC8BF
{
    /// <summary>
    /// The outgoing interface of the XMLCheck object: its connection point carries it, and every
    /// sink implements it. The provider's Init() asks the connection point container for this IID.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("8A6D60D2-664B-4C4A-B7E3-6CAEDF4F9251")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface __XMLCheck
    {
        [System.Runtime.InteropServices.DispId(1)]
        void UpdateProgress(int value);

        [System.Runtime.InteropServices.DispId(2)]
        void UpdateStatus(string status);

        [System.Runtime.InteropServices.DispId(3)]
        void Finish();

        [System.Runtime.InteropServices.DispId(4)]
        void Jump(string target);

        [System.Runtime.InteropServices.DispId(5)]
        void ListHide();

        [System.Runtime.InteropServices.DispId(6)]
        void StartDataCheck();

        [System.Runtime.InteropServices.DispId(7)]
        void SelectStandard();

        [System.Runtime.InteropServices.DispId(8)]
        void SelectStandardDesign();
    }
}
