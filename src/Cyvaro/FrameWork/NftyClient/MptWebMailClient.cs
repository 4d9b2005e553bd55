/*
 * Sends an e-mail by posting an XML mail_request document over HTTP to a notification server and
 * interpreting the XML reply. SendMail builds the document in this order: from, to, optional cc
 * and bcc, subject, optional attachments encoded by Getbase64Encode, then body. It posts the UTF-8
 * bytes with WebClient to ServerInfo.strServerName and passes the reply text to ProcessResponse,
 * which copies the status attributes into errInfo. The class holds no state between calls.
 * Failures are traced and reported as a false return, not thrown.
 */
using System;
using System.Xml;
using System.IO;
using System.Net;
using System.Text;

namespace Cyvaro.FrameWork.NftyClient
{
	#region Other Classes
	public class MptWebMailClient
	{
		#region Constructor and Destructor
		public MptWebMailClient()
		{

		}
		#endregion

		#region  private method
		/// <summary>
		/// Expects a root element named response with status, error and errornumber attributes.
		/// Example: status="true" error="" errornumber="0" returns true with nErrorNumber 0. A
		/// missing attribute throws NullReferenceException, which the catch turns into false, and
		/// errInfo may then be partly filled.
		/// </summary>
		protected bool ProcessResponse(string Response, ref ErrorInfo errInfo)
		{
			try
			{
				XmlDocument docXML = new XmlDocument();
				// A null resolver stops the parser from fetching external resources, such as a
				// DTD, that the reply refers to.
				docXML.XmlResolver = null;
				docXML.LoadXml(Response);
				// Searching from the document node finds the root element only when that root is
				// named response. Otherwise the result is null, errInfo is left untouched and the
				// method returns false.
				XmlNode itemstatus = docXML.SelectSingleNode("response");
				if (itemstatus != null)
				{
					errInfo.strRemarks =  itemstatus.Attributes["status"].Value;
					errInfo.strErrorMsg =  itemstatus.Attributes["error"].Value;
					string strerrnumber =  itemstatus.Attributes["errornumber"].Value;
					errInfo.nErrorNumber = Convert.ToInt32(strerrnumber);
					// The comparison is case-sensitive, so a status of "True" returns false.
					if(errInfo.strRemarks == "true")
						return true;
				}
			}
			catch(Exception ex)
			{
				LogManagement.LogManager.Trace("ProcessResponse", ex);
			}
			return false;
		}
		#endregion

		#region public method
		/// <summary>
		/// Returns true only when the server's reply reports status "true". Every failure path
		/// returns false, and errInfo changes only when a reply is parsed.
		/// </summary>
		public bool SendMail(MPTMailMessage Message, NotificationServerInfo ServerInfo, ref ErrorInfo errInfo)
		{
			bool res = false;
			try
			{
				XmlDocument xmlMessage = new XmlDocument();

			//XML Header
				XmlDeclaration xmldecl = xmlMessage.CreateXmlDeclaration("1.0",null,null);
				xmlMessage.AppendChild(xmldecl);

			//XML RootNode and Sub Nodes
				XmlElement rootNode = xmlMessage.CreateElement("mail_request");
				XmlElement fromNode = xmlMessage.CreateElement("from");
				if(fromNode != null)
				{
					XmlElement addrNode = xmlMessage.CreateElement("address");
					if(addrNode != null)
					{
						// A null From throws here; the outer catch logs it and SendMail returns
						// false.
						string fromC = Message.From.ToString();
						addrNode.SetAttribute("id",fromC);
					}
					fromNode.AppendChild(addrNode);
				}
				rootNode.AppendChild(fromNode);

			//create to node with multiple children
				if(Message.To != string.Empty && Message.To != null)
				{
					char[] semisep = {','};
					string[] ToList = Message.To.Split(semisep);
					XmlElement toNode = xmlMessage.CreateElement("to");
					if(toNode != null)
					{
						foreach(string recvTo in ToList)
						{
							XmlElement addrNode = xmlMessage.CreateElement("address");
							if(addrNode != null)
							{
								addrNode.SetAttribute("id",recvTo);
							}
							toNode.AppendChild(addrNode);
						}
					}
					rootNode.AppendChild(toNode);
				}
				else
				{
					// A missing To list ends the send before any request is made and leaves
					// errInfo unchanged.
					LogManagement.LogManager.Trace("MptWebMailClient.ProcessRequest", 
					LogManagement.TraceCategoryType.Information,"Send To Email list is blank");
					return false;
				}

				// CC and BCC are optional and are split the same way as To; their elements are
				// emitted only when the list is non-empty.
				if(Message.CC != string.Empty && Message.CC != null)
				{
					char[] semisep = {','};
					string[] CCList = Message.CC.Split(semisep);

					XmlElement ccNode = xmlMessage.CreateElement("cc");
					if(ccNode != null)
					{
						foreach(string recvTo in CCList)
						{
							XmlElement addrNode = xmlMessage.CreateElement("address");
							if(addrNode != null)
							{
								addrNode.SetAttribute("id",recvTo);
							}
							ccNode.AppendChild(addrNode);
						}
					}
					rootNode.AppendChild(ccNode);
				}

				if(Message.BCC != string.Empty && Message.BCC != null)
				{
					char[] semisep = {','};
					string[] BCCList = Message.BCC.Split(semisep);

					XmlElement bccNode = xmlMessage.CreateElement("bcc");
					if(bccNode != null)
					{
						foreach(string recvTo in BCCList)
						{
							XmlElement addrNode = xmlMessage.CreateElement("address");
							if(addrNode != null)
							{
								addrNode.SetAttribute("id",recvTo);
							}
							bccNode.AppendChild(addrNode);
						}
					}
					rootNode.AppendChild(bccNode);
				}

				XmlElement subNode = xmlMessage.CreateElement("subject");
				if(subNode != null)
				{
					string subject =Message.Subject;
					subNode.SetAttribute("value",subject);
				}
				rootNode.AppendChild(subNode);

				//create attachment list node
				if(Message.Attachmentlist.Count >0)
				{
					// The count attribute holds the number of listed files, including any whose
					// contents could not be read.
					XmlElement attNodeList = xmlMessage.CreateElement("attchments");
					attNodeList.SetAttribute("count", Message.Attachmentlist.Count.ToString());

					//create attachments
					foreach(string fName in Message.Attachmentlist)
					{
						XmlElement attNode = xmlMessage.CreateElement("attachment");
						if(attNode != null)
						{
							// Only the file name is sent; the directory part of the local path is
							// dropped.
							attNode.SetAttribute("name",Path.GetFileName(fName));
							// An unreadable file gives an empty string, so its attachment is still
							// sent with empty data.
							string encodedfile = Getbase64Encode(fName);
							attNode.SetAttribute("data", encodedfile);
							attNodeList.AppendChild(attNode);
						}
					}
					rootNode.AppendChild(attNodeList);
				}
			//Message body
				XmlElement BodyNode = xmlMessage.CreateElement("body");
				string msgBody = Message.Message;
				// InnerText escapes markup characters, so the body travels as text rather than as
				// XML.
				BodyNode.InnerText = msgBody;
				rootNode.AppendChild(BodyNode);

				// The root is appended after all its children are built, which places it after the
				// XML declaration.
				xmlMessage.AppendChild(rootNode);

			//send POST Message
				string sending = xmlMessage.InnerXml;


				// Create a new WebClient instance.
				using (WebClient myWebClient = new WebClient())
				{
					// strServerName is used as the complete URL for the POST.
					string serverUrl = ServerInfo.strServerName;
					// Apply UTF-8 Encoding, the XML default, to obtain the string as a byte array.
					byte[] postArray = myWebClient.UploadData(serverUrl, "POST", System.Text.Encoding.UTF8.GetBytes(sending));
					// The reply bytes are decoded as UTF-8 before XML parsing.
					string response = System.Text.Encoding.UTF8.GetString (postArray);
					res = ProcessResponse(response, ref errInfo);
				}
			}
			catch(Exception ex)
			{
				// Network errors and HTTP error statuses thrown by WebClient end here, so res
				// stays false.
				LogManagement.LogManager.Trace("SendMail", ex);
			}
			return res;
		}

		//Converting Attachment to base64 string 
		protected string Getbase64Encode(string inputFileName)
		{
			// Filled inside the first try; the second try is reached only when the file was opened
			// and read.
			byte[] binaryData;
			try
			{
				// Open a file stream for the input file; using closes it even when a read throws.
				using (FileStream inputFileStream = new FileStream(inputFileName, FileMode.Open, FileAccess.Read))
				{
					// Read the input file from the stream.
					binaryData = new Byte[inputFileStream.Length];
        
					// The (int) cast limits a single read to the Int32 range of bytes.
					long bytesRead = inputFileStream.Read(binaryData, 0, (int)inputFileStream.Length);
        
					// Close the stream.
					inputFileStream.Close();
				}
			}
			catch (Exception e)
			{
				// A missing or locked file is traced and yields an empty string rather than an
				// exception.
				LogManagement.LogManager.Trace("Getbase64Encode (Error creating stream or reading from it)",e);
				return "";
			}

			try
			{
				// Base64 output is 4 characters for every 3 input bytes, rounded up, so a
				// 3000-byte file becomes 4000 characters.
				string base64ConvertedString = Convert.ToBase64String(binaryData, 0, binaryData.Length);
				return base64ConvertedString;
			}
			catch(Exception e)
			{
				LogManagement.LogManager.Trace("Getbase64Encode (Binary data array is null)",e);
				return "";
			}
		}


		#endregion
	}
	#endregion
}
