/*
 * Queues an e-mail notification by inserting a row through the stored procedure
 * usp_MI_Notifications_i, rather than delivering mail itself. Each Send overload ends in the long
 * Send: the message overload unpacks an MPTMailMessage, and the short overload fills in defaults.
 * The long Send calls InsertNotification, which builds the SqlParameter array, runs the procedure
 * through SqlHelper.ExecuteNonQuery with ServiceDataBaseHost as its first argument, and reads back
 * the output NotificationID. Send reports success only when that id is positive. Exceptions from
 * the insert are logged and become a false return, so ServiceDataBaseHost must be set, by
 * constructor or property, before any Send.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Cyvaro.FrameWork.LogManagement;
using Cyvaro.FrameWork.ExceptionManagement;
using Cyvaro.FrameWork.DataAccess;



namespace Cyvaro.FrameWork.NftyClient
{
	public enum ApplicationID
	{
		BROWSER = 1,
	};


	public enum NotificationType
	{
		EMAIL = 1,
		FAX = 2,
	};

	public enum NotificationStatus
	{
		PENDING = 0,
		SENT = 1,
	};

	public enum PurgeFlag 
	{
		YES = 1,
		NO = 0 ,
	};

	public enum RenderFlag
	{
		YES = 1,
		NO = 0,
	};

	public enum NFTY2REPROGRAPHER
	{
		YES  = 1,
		NO   = 0,
	};

	public class MPTMailClient
	{
		// Private Data Members
		private string m_ServiceDBhost = string.Empty;
		/// <summary>
		/// The attempt counts a notification is queued with unless the caller gives others.
		/// </summary>
		public const int NOTIFICATION_NUM_OF_ATTEMPTS	= 0;
		/// <summary>
		/// Default maximum attempt count that the short Send gives a new notification.
		/// </summary>
		public const int NOTIFICATION_MAXNUMATTEMPTS	= 6;

		#region Application Specific definitions

		/// <summary>
		/// MessageReserved Key used to Identify the Mail Processor
		/// Used by Mail processor for setting session variables 
		/// </summary>
		public const string MAIL_PROCESSOR_MESSAGERESERVED_KEY = "9CDFA791-87CA-4396-82FE-EFE52E5799B2";

		#endregion

		/// <summary>
		/// The value handed to SqlHelper.ExecuteNonQuery by InsertNotification; it starts empty.
		/// </summary>
		public string ServiceDataBaseHost 
		{  
			get {   return m_ServiceDBhost;  }
			set  {  m_ServiceDBhost = value; }
		}

		/// <summary>
		/// Leaves ServiceDataBaseHost empty, so it must be assigned before sending.
		/// </summary>
		public MPTMailClient()
		{		}

		public MPTMailClient(string ServiceDataBaseHost)
		{
			m_ServiceDBhost = ServiceDataBaseHost;
		}
		/// <summary>
		/// A null message throws here, before the long Send's try block, so the caller sees the
		/// exception instead of false.
		/// </summary>
		public bool Send(MPTMailMessage message)
		{
			return Send(message.From, message.To, message.CC, message.BCC, message.Subject, message.Message, message.NotfyStatus, message.CreateDate, 
						message.Remarks, message.MaxAttempts, message.NumAttempts, message.PurgeFlag, message.ApplicationID, 
						message.TimeZoneID, message.TimeZoneDesc, message.HtmlBody, message.PrimaryFieldID, message.NotifyApp, 
                        message.RenderFlag, message.URLQueryString, message.MemberCompanyID);
		}

		/// <summary>
		///	Sends an mail Message.
		/// </summary>
		public bool Send(string from, string recipients, string cc, string bcc, string subject, string message, 
			             NotificationStatus NotfStatus, DateTime createdate, string remarks, int MaxAttempts, int NumAttempts, 
                         PurgeFlag purgeflag,
			             ApplicationID AppID, int timeZoneID, string timeZoneDesc, string htmlBody,
						 string primaryFieldID, string notifyapp, RenderFlag renderflag, string urlQuerystring, int MemberCompanyID)
		{
			// Both start at failure values: if the insert throws, NotificationID stays 0 and the
			// finally block leaves result false.
			bool result = false;
			int NotificationID = 0;

			try
			{
				// m_ServiceDBhost is read at call time, so a later change to ServiceDataBaseHost
				// affects the next send.
				NotificationID = InsertNotification(m_ServiceDBhost, from, recipients, cc, bcc, subject, message,
												NotificationType.EMAIL, NotfStatus, createdate, remarks, MaxAttempts, 
                                                NumAttempts, purgeflag, AppID,timeZoneID, timeZoneDesc,htmlBody,
                                                primaryFieldID,notifyapp, renderflag, urlQuerystring, MemberCompanyID) ;
			}
			catch(Exception Ex)
			{
                // The exception is swallowed after tracing; the caller learns of the failure only
                // through the false return.
                LogManager.Trace("MPTMailMessage::Send(MPTMailMessage message)", Ex);
			}
			finally
			{
				// Runs after the catch. For example, a procedure that returns id 57 gives true,
				// and a thrown insert leaves 0 and gives false.
				if(NotificationID > 0)
				{
					result = true;
				}			
			}

			return result;
		}



		/// <summary>
		///	Sends an mail Message.
		/// </summary>
		public bool Send(string from, string recipients,  string subject, string message,string remarks, ApplicationID AppID, int timeZoneID, string timeZoneDesc,
								string primaryFieldID, string notifyapp, int MemberCompanyID)
		{
            // Defaults: no CC or BCC, PENDING status, the current local time,
            // NOTIFICATION_MAXNUMATTEMPTS allowed and none used yet, purge on, empty HTML body,
            // rendering off and no URL query string.
            return Send(from, recipients, string.Empty, string.Empty, subject, message, NotificationStatus.PENDING, DateTime.Now, 
						remarks, NOTIFICATION_MAXNUMATTEMPTS, NOTIFICATION_NUM_OF_ATTEMPTS, PurgeFlag.YES, AppID, timeZoneID, timeZoneDesc, "", primaryFieldID, notifyapp, 
                        RenderFlag.NO, string.Empty, MemberCompanyID);
		}

		#region Private methods

		/// <summary>
		/// Returns the NotificationID that the procedure writes to its output parameter. Only
		/// MPTException is caught and traced here, so any other exception goes straight to the
		/// caller.
		/// </summary>
		private int InsertNotification(string strConn,
									   string fromEmailID,
                                       string toRecipient, 
                                       string ccRecipient, 
                                       string bccRecipient,
                                       string subject, 
                                       string message,											
                                       NotificationType notificationType, 
                                       NotificationStatus notificationStatus, 
                                       DateTime createdate,
                                       string remarks, 
                                       int maxAttempts, 
                                       int numAttempts,
                                       PurgeFlag purgeFlag, 
                                       ApplicationID appID,
                                       int timeZoneID,
                                       string timeZoneDesc,
                                       string htmlBody,
                                       string primaryFieldID,
                                       string notifyApp,
                                       RenderFlag renderFlag,
                                       string urlQueryString, int MemberCompanyID)
		{
			// Sizes the Text @Message parameter. A null message throws NullReferenceException
			// here, and Send's catch turns it into false.
			int MessageLen = message.Length;
			int retval = 0; 
			// Values are assigned by array index below, so this order and the index used for each
			// value must change together. @NotificationID must stay at index 22.
			SqlParameter [] p = new SqlParameter[]
                                {
                                    new SqlParameter ("@Ep_Member_ID"           , SqlDbType.SmallInt),
                                    new SqlParameter ("@FromEmailID"            , SqlDbType.VarChar, 75),
                                    new SqlParameter ("@ToRecipient"            , SqlDbType.VarChar, 255),
                                    new SqlParameter ("@CCRecipient"            , SqlDbType.VarChar, 255),
                                    new SqlParameter ("@BCCRecipient"           , SqlDbType.VarChar, 255),
                                    new SqlParameter ("@Subject"                , SqlDbType.VarChar, 1024),
                                    new SqlParameter ("@Message"                , SqlDbType.Text, MessageLen), 
                                    new SqlParameter ("@NotificationType"       , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@NotificationStatus"     , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@Createdate"             , SqlDbType.DateTime), 
                                    new SqlParameter ("@Remarks"                , SqlDbType.VarChar, 1024),
                                    new SqlParameter ("@MaxAttempts"            , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@NumAttempts"            , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@PurgeFlag"              , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@AppCode"                , SqlDbType.TinyInt, 1),
                                    new SqlParameter ("@TimeZoneID"             , SqlDbType.SmallInt, 2),
                                    new SqlParameter ("@TimeZoneDesc"           , SqlDbType.VarChar, 25),
                                    new SqlParameter ("@HtmlBody"               , SqlDbType.Text, 0),
                                    new SqlParameter ("@PrimaryFieldID"         , SqlDbType.VarChar, 50),
                                    new SqlParameter ("@NotifyApp"              , SqlDbType.VarChar, 3),
                                    new SqlParameter ("@RenderFlag"             , SqlDbType.Bit, 1),
                                    new SqlParameter ("@URLQueryString"         , SqlDbType.VarChar, 255),
                                    new SqlParameter ("@NotificationID"         , SqlDbType.Int, 4)                             
                                };

            // Goes into a SmallInt parameter, so a company id must fit in 16 bits.
            p[0].Value  = MemberCompanyID;                                    
            p[1].Value  = fromEmailID;
			p[2].Value  = toRecipient;
			p[3].Value  = ccRecipient;
			p[4].Value  = bccRecipient;
			p[5].Value  = subject;
			p[6].Value  = message;
			// GetHashCode of an int-based enum returns its numeric value, so EMAIL is sent as 1
			// and PENDING as 0.
			p[7].Value  = notificationType.GetHashCode();
			p[8].Value  = notificationStatus.GetHashCode();
			p[9].Value  = createdate;
			p[10].Value = remarks;
			// Convert.ToInt16 throws OverflowException for values outside the Int16 range, for
			// example 40000. That happens before the try block and reaches Send's catch.
			p[11].Value = Convert.ToInt16(maxAttempts);
			p[12].Value = Convert.ToInt16(numAttempts);
			p[13].Value = purgeFlag.GetHashCode();
			p[14].Value = appID.GetHashCode();
			p[15].Value = Convert.ToInt16(timeZoneID);
			p[16].Value = timeZoneDesc;
			p[17].Value = htmlBody;
			p[18].Value = primaryFieldID;
			p[19].Value = notifyApp;
			p[20].Value = renderFlag.GetHashCode();
			p[21].Value = urlQueryString;
			// Marks the last parameter as output, so the procedure's new notification id can be
			// read from p[22] after execution.
			p[22].Direction = ParameterDirection.Output;



			try
			{
				SqlHelper.ExecuteNonQuery (strConn, CommandType.StoredProcedure, "usp_MI_Notifications_i", p);
				// Convert.ToInt32 throws InvalidCastException if the procedure leaves the output
				// as DBNull. That exception is not an MPTException, so it passes this catch and
				// reaches Send's catch.
				retval = Convert.ToInt32 (p[22].Value);
			}
			catch(MPTException mperr)
			{
                // The exception is traced here and rethrown, and Send then traces it a second
                // time.
                LogManager.Trace("InsertNotification", mperr);
				throw mperr;
			}
			
			return retval;
		}

		#endregion
	}
}
