using System;
using System.Collections;

namespace Cyvaro.FrameWork.NftyClient
{
	/// <summary>
	/// One notification to queue or send. Addresses are comma separated; Attachmentlist holds the
	/// paths of the files to attach.
	/// </summary>
	public class MPTMailMessage
	{
		public string From = string.Empty;
		public string To = string.Empty;
		public string CC = string.Empty;
		public string BCC = string.Empty;
		public string Subject = string.Empty;
		public string Message = string.Empty;
		public NotificationStatus NotfyStatus = NotificationStatus.PENDING;
		public DateTime CreateDate = DateTime.Now;
		public string Remarks = string.Empty;
		public int MaxAttempts = MPTMailClient.NOTIFICATION_MAXNUMATTEMPTS;
		public int NumAttempts = MPTMailClient.NOTIFICATION_NUM_OF_ATTEMPTS;
		public PurgeFlag PurgeFlag = PurgeFlag.YES;
		public ApplicationID ApplicationID = ApplicationID.BROWSER;
		public int TimeZoneID = 0;
		public string TimeZoneDesc = string.Empty;
		public string HtmlBody = string.Empty;
		public string PrimaryFieldID = string.Empty;
		public string NotifyApp = string.Empty;
		public RenderFlag RenderFlag = RenderFlag.NO;
		public string URLQueryString = string.Empty;
		public int MemberCompanyID = 0;
		public ArrayList Attachmentlist = new ArrayList();

		public MPTMailMessage()
		{}
	}

	/// <summary>
	/// Where MptWebMailClient posts its mail requests: strServerName is the mail server URL.
	/// </summary>
	public struct NotificationServerInfo
	{
		public string strServerName;
	}

	/// <summary>
	/// The mail server's answer: its status, error text and error number.
	/// </summary>
	public struct ErrorInfo
	{
		public string strRemarks;
		public string strErrorMsg;
		public int nErrorNumber;
	}
}
