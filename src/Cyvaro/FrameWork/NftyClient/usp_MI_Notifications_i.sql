-- Service database schema for MPTMailClient: the notification queue and the procedure that
-- InsertNotification calls, with exactly the parameters, types and sizes it sends.

CREATE TABLE MI_Notifications
(
	NotificationID		int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	Ep_Member_ID		smallint NULL,
	FromEmailID		varchar(75) NULL,
	ToRecipient		varchar(255) NULL,
	CCRecipient		varchar(255) NULL,
	BCCRecipient		varchar(255) NULL,
	Subject			varchar(1024) NULL,
	Message			text NULL,
	NotificationType	tinyint NULL,
	NotificationStatus	tinyint NULL,
	Createdate		datetime NULL,
	Remarks			varchar(1024) NULL,
	MaxAttempts		tinyint NULL,
	NumAttempts		tinyint NULL,
	PurgeFlag		tinyint NULL,
	AppCode			tinyint NULL,
	TimeZoneID		smallint NULL,
	TimeZoneDesc		varchar(25) NULL,
	HtmlBody		text NULL,
	PrimaryFieldID		varchar(50) NULL,
	NotifyApp		varchar(3) NULL,
	RenderFlag		bit NULL,
	URLQueryString		varchar(255) NULL
)
GO

CREATE PROCEDURE usp_MI_Notifications_i
	@Ep_Member_ID		smallint,
	@FromEmailID		varchar(75),
	@ToRecipient		varchar(255),
	@CCRecipient		varchar(255),
	@BCCRecipient		varchar(255),
	@Subject		varchar(1024),
	@Message		text,
	@NotificationType	tinyint,
	@NotificationStatus	tinyint,
	@Createdate		datetime,
	@Remarks		varchar(1024),
	@MaxAttempts		tinyint,
	@NumAttempts		tinyint,
	@PurgeFlag		tinyint,
	@AppCode		tinyint,
	@TimeZoneID		smallint,
	@TimeZoneDesc		varchar(25),
	@HtmlBody		text,
	@PrimaryFieldID		varchar(50),
	@NotifyApp		varchar(3),
	@RenderFlag		bit,
	@URLQueryString		varchar(255),
	@NotificationID		int OUTPUT
AS
	INSERT INTO MI_Notifications (Ep_Member_ID, FromEmailID, ToRecipient, CCRecipient, BCCRecipient, Subject,
		Message, NotificationType, NotificationStatus, Createdate, Remarks, MaxAttempts, NumAttempts, PurgeFlag,
		AppCode, TimeZoneID, TimeZoneDesc, HtmlBody, PrimaryFieldID, NotifyApp, RenderFlag, URLQueryString)
	VALUES (@Ep_Member_ID, @FromEmailID, @ToRecipient, @CCRecipient, @BCCRecipient, @Subject,
		@Message, @NotificationType, @NotificationStatus, @Createdate, @Remarks, @MaxAttempts, @NumAttempts, @PurgeFlag,
		@AppCode, @TimeZoneID, @TimeZoneDesc, @HtmlBody, @PrimaryFieldID, @NotifyApp, @RenderFlag, @URLQueryString)

	SET @NotificationID = SCOPE_IDENTITY()
GO
