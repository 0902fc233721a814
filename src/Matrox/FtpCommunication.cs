using System;
using System.IO;
using System.Net;

namespace Matrox
{
	/// <summary>
	/// Sends files to a device's FTP server and gets files from it.
	/// </summary>
	public class FtpCommunication
	{
		private readonly string userName;
		private readonly string password;

		/// <param name="password">Protected form of the password (MatroxCommon.GetSecureString).</param>
		public FtpCommunication(string userName, string password)
		{
			this.userName = userName;
			this.password = password;
		}

		/// <summary>
		/// True if the server lists the folder of the address.
		/// </summary>
		public bool CheckFtpConnection(string uri)
		{
			return Succeeds(uri, WebRequestMethods.Ftp.ListDirectory);
		}

		public bool DeleteFile(string uri)
		{
			return Succeeds(uri, WebRequestMethods.Ftp.DeleteFile);
		}

		/// <summary>
		/// Sends a file; bytesTransferred tells how much was sent, also when the transfer fails.
		/// </summary>
		public bool SendFile(string localPath, string uri, out long bytesTransferred)
		{
			bytesTransferred = 0;
			try
			{
				FtpWebRequest request = CreateRequest(uri, WebRequestMethods.Ftp.UploadFile);
				using (FileStream source = File.OpenRead(localPath))
				using (Stream destination = request.GetRequestStream())
				{
					byte[] buffer = new byte[65536];
					int count;
					while ((count = source.Read(buffer, 0, buffer.Length)) > 0)
					{
						destination.Write(buffer, 0, count);
						bytesTransferred += count;
					}
				}
				using (request.GetResponse())
				{
					return true;
				}
			}
			catch (Exception e) when (e is WebException || e is IOException)
			{
				return false;
			}
		}

		public bool ReceiveFile(string uri, string localFile)
		{
			try
			{
				using (WebResponse response = CreateRequest(uri, WebRequestMethods.Ftp.DownloadFile).GetResponse())
				using (Stream source = response.GetResponseStream())
				using (FileStream destination = File.Create(localFile))
				{
					source.CopyTo(destination);
					return true;
				}
			}
			catch (Exception e) when (e is WebException || e is IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// True if the server carries out a request that sends nothing.
		/// </summary>
		private bool Succeeds(string uri, string method)
		{
			try
			{
				using (CreateRequest(uri, method).GetResponse())
				{
					return true;
				}
			}
			catch (WebException)
			{
				return false;
			}
		}

		private FtpWebRequest CreateRequest(string uri, string method)
		{
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create(uri);
			request.Method = method;
			request.UseBinary = true;
			if (!string.IsNullOrEmpty(userName))
			{
				request.Credentials = new NetworkCredential(userName, MatroxCommon.GetString(password));
			}
			return request;
		}
	}
}
