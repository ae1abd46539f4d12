namespace RenteTo.Common.UI.Interop
{
	/// <summary>
	/// FileDialog add place
	/// </summary>
	internal enum FDAP
	{
		/// <summary>
		/// Bottom is the default placement, so it has the value zero.
		/// </summary>
		FDAP_BOTTOM = 0,
		FDAP_TOP = 0x00000001
	}


	/// <summary>
	/// The response to an overwrite prompt; DEFAULT leaves the choice to the dialog.
	/// </summary>
	internal enum FDE_OVERWRITE_RESPONSE
	{
		FDEOR_DEFAULT = 0x00000000,
		FDEOR_ACCEPT = 0x00000001,
		FDEOR_REFUSE = 0x00000002
	}


	/// <summary>
	/// The response to a sharing violation, with the same values as the overwrite response.
	/// </summary>
	internal enum FDE_SHAREVIOLATION_RESPONSE
	{
		FDESVR_DEFAULT = 0x00000000,
		FDESVR_ACCEPT = 0x00000001,
		FDESVR_REFUSE = 0x00000002
	}


	/// <summary>
	/// The HRESULT status codes.
	/// </summary>
	/// <seealso href="http://www.microsoft.com/msdownload/platformsdk/sdkupdate/7.0/css/htm/devesc.htm"/>
	internal enum HRESULT : long
	{
		/// <summary>
		/// False result, returned by some operations.
		/// </summary>
		S_FALSE = 0x00000001L,

		/// <summary>
		/// The operation was sucessful.
		/// </summary>
		S_OK = 0x00000000L,

		/// <summary>
		/// The parameter is incorrect.
		/// </summary>
		E_INVALIDARG = 0x80070057L,

		/// <summary>
		/// Not enough memory was available to complete the operation.
		/// </summary>
		E_OUTOFMEMORY = 0x8007000EL,

		/// <summary>
		/// Remote only. The user canceled the operation.
		/// </summary>
		ERROR_CANCELLED = 0x800704C7L
	}
}
