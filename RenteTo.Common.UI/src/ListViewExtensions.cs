using System;
using System.Windows.Forms;

namespace RenteTo.Common.UI
{
	/// <summary>
	/// Adds what Windows offers a list view beyond the properties of <see cref="ListView"/>.
	/// </summary>
	public static class ListViewExtensions
	{
		/// <summary>
		/// Hides the dotted focus rectangle of the list view's items.
		/// </summary>
		public static void HideFocusIndicators(ListView listView)
		{
			NativeMethods.SendMessage(listView.Handle, NativeMethods.WM_CHANGEUISTATE,
				(IntPtr)(NativeMethods.UIS_SET | (NativeMethods.UISF_HIDEFOCUS << 16)), IntPtr.Zero);
		}

		/// <summary>
		/// Shows the sort arrow of the given order on one column header and clears the others.
		/// </summary>
		public static void SetSortIcon(ListView listView, int column, SortOrder order)
		{
			IntPtr header = NativeMethods.SendMessage(listView.Handle, NativeMethods.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
			for (int i = 0; i < listView.Columns.Count; i++)
			{
				var item = new NativeMethods.HDITEM { mask = NativeMethods.HDI_FORMAT };
				NativeMethods.SendMessage(header, NativeMethods.HDM_GETITEM, (IntPtr)i, ref item);
				item.fmt &= ~(NativeMethods.HDF_SORTDOWN | NativeMethods.HDF_SORTUP);
				if (i == column && order == SortOrder.Ascending)
					item.fmt |= NativeMethods.HDF_SORTUP;
				else if (i == column && order == SortOrder.Descending)
					item.fmt |= NativeMethods.HDF_SORTDOWN;
				NativeMethods.SendMessage(header, NativeMethods.HDM_SETITEM, (IntPtr)i, ref item);
			}
		}
	}
}
