/*
 * Adapts a COM IDataObject to IDataBundle. QueryFormat and GetData build the same FORMATETC from a
 * format name through ClipboardFormats. GetData then copies the HGLOBAL payload into a byte array
 * and passes it to the parser DataFormats finds for the requested type. The wrapper holds the COM
 * reference until Dispose releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit.DataTransfer
{
    class DataObjectWrapper : IDataBundle
    {
        IDataObject _dataObject;

        public DataObjectWrapper(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        public bool QueryFormat(string format)
        {
            // Asks for the content aspect, lindex -1 for all of the data, no target device, and
            // only HGLOBAL storage.
            FORMATETC fe = new FORMATETC();
            fe.cfFormat = (short)ClipboardFormats.GetClipboardFormat(format);
            fe.dwAspect = DVASPECT.DVASPECT_CONTENT;
            fe.lindex = -1;
            fe.ptd = IntPtr.Zero;
            fe.tymed = TYMED.TYMED_HGLOBAL;
            return _dataObject.QueryGetData(ref fe) == WinApi.S_OK;
        }

        public object GetData(Type type, string format)
        {
            FORMATETC fe = new FORMATETC();
            fe.cfFormat = (short)ClipboardFormats.GetClipboardFormat(format);
            fe.dwAspect = DVASPECT.DVASPECT_CONTENT;
            fe.lindex = -1;
            fe.ptd = IntPtr.Zero;
            fe.tymed = TYMED.TYMED_HGLOBAL;
            // A format the object does not offer returns null rather than throwing.
            if (_dataObject.QueryGetData(ref fe) != WinApi.S_OK)
                return null;

            var parser = DataFormats.FindParser(type);

            STGMEDIUM stg = new STGMEDIUM();
            _dataObject.GetData(ref fe, out stg);
            var size = WinApi.GlobalSize(stg.unionmember).ToUInt32();
            byte[] data = new byte[(int)size];
            Marshal.Copy(WinApi.GlobalLock(stg.unionmember), data, 0, data.Length);
            WinApi.GlobalUnlock(stg.unionmember);
            // The bytes must be copied out before the medium is released, because releasing it
            // frees the global memory.
            WinApi.ReleaseStgMedium(ref stg);

            return parser.Parse(data, format);
        }

        public void Dispose()
        {
            if (_dataObject != null)
            {
                Marshal.ReleaseComObject(_dataObject);
                _dataObject = null;
            }
        }
    }
}
