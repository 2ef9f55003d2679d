/*
 * Downloads files over HTTP or HTTPS with HttpWebRequest in two ways: a plain resource fetch into
 * a given path, and a resumable download that appends to a partly written file by requesting a
 * byte range. Both first try a direct connection with no proxy. If creating the request or getting
 * the response throws, they retry once through the system proxy. Progress is reported through two
 * events set with the Set methods, and only the resumable path raises them. Each download also
 * rewrites process-wide ServicePointManager settings before connecting.
 */
using System;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
namespace RenvaTix
{
	/// <summary>
	/// Keeps no download state between calls; each download method builds and releases its own
	/// request, response and file stream.
	/// </summary>
	class URLDownload
	{
		// The delegate that wants to receive the above events must define method
		public delegate void ShowProgressPersentDelegate(int maxn,int currentn);
		public delegate void ShowProgressInformationDelegate(String cResult);

		// Event for Showing ProgressPersent
		public event ShowProgressPersentDelegate ShowProgressPersentEvent;

		// Event for Showing  ProgressInformation
		public event ShowProgressInformationDelegate ShowProgressInformationEvent;

		// 每次读取请求数据时设置bytBuffer的大小
		const int MAX_LENGTH_EACHTIME = 512;

	    /// <summary>
	    /// These read timeouts apply to each Read on the response stream, separate from the 3000 ms
	    /// request Timeout that bounds GetResponse.
	    /// </summary>
	    const int DOWNLOAD_RESFILE_TIMEOUT = 2000;//下载资源文件（图标们）读取超时2秒
		const int DOWNLOAD_UPGRADEFILE_TIMEOUT = 10000;//下载升级文件读取超时10秒

		public URLDownload()
		{
		}

		/// <summary>
		/// Plain assignment replaces any handler already attached instead of adding another, so
		/// only the last delegate set here receives events.
		/// </summary>
		public void SetShowProgressPersentEvent(ShowProgressPersentDelegate tempEvent)
		{
			ShowProgressPersentEvent=tempEvent;
		}

		public void SetShowProgressInformationEvent(ShowProgressInformationDelegate tempEvent)
		{
			ShowProgressInformationEvent=tempEvent;
		}

//下载资源文件StrUrl为文件路径--StrFileName（必须带路径）为本地保存的文件名
		public bool Download_ResourceFile(string StrUrl,string StrFileName,out string errorInfo)
		{
           string strurl=String.Empty;
		   // Chooses one of two fixed download bases depending on whether the language string
		   // contains "en-" anywhere, then appends StrUrl unchanged, so StrUrl must be a relative
		   // path under that base.
		   if(ShareParameter.Language.IndexOf("en-")!=-1)
		   {
              strurl="https://www.vendor-intl.example/download/"+StrUrl;
		   }
		   else
		   {
			  strurl="https://www.vendor-cn.example/download/"+StrUrl;
		   }
		   if(Download_ResourceFile_sub(strurl,StrFileName,out errorInfo))
		   {
				return true;
		   }
		   return false;
		}

		/// <summary>
		/// Registered below as the certificate callback for the whole process; it accepts a server
		/// certificate only when the platform reported no SSL policy errors.
		/// </summary>
		private  bool ValidateServerCertiticate(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors sslPolicyErrors)
		{
			 return sslPolicyErrors == SslPolicyErrors.None;
		}

		public bool Download_ResourceFile_sub(string StrUrl,string StrFileName,out string errorInfo)
		{
		    errorInfo = "OK";
			// ServicePointManager settings are static, so they affect every later web request in
			// the process, not only this one.
			ServicePointManager.DefaultConnectionLimit = 50;
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertiticate);
			HttpWebRequest httpReq=null;
			HttpWebResponse myReqh=null;
			// secure https connection
			if(StrUrl.StartsWith("https"))
			{
				try
				{
					// Enables TLS 1.0, 1.1 and 1.2 together; if setting this throws, the download
					// is abandoned and the exception text is returned.
					ServicePointManager.SecurityProtocol
						= SecurityProtocolType.Tls
						| SecurityProtocolType.Tls11
						| SecurityProtocolType.Tls12
						;
				}
				catch(System.Exception ecp)
				{
					errorInfo=ecp.ToString();
				    return false;
				}
			}
			FileStream loFs=null;
			try
			{
				Stream myStreamh;
				int readlen;
				// The first attempt goes direct, with Proxy set to null. Any exception from Create
				// or GetResponse falls into the catch, which retries once through the system
				// proxy, and a second failure escapes to the outer catch.
				try
				{
					httpReq=(HttpWebRequest)System.Net.WebRequest.Create(StrUrl);//创建HttpWebRequest对象
					httpReq.Method="GET";
					httpReq.Timeout = 3000;   //2020-01-13 default 100s 减少到3秒
					httpReq.KeepAlive = false;   //不保持session对象
                    httpReq.Proxy=null;  //默认无代理
                    myReqh=(HttpWebResponse)httpReq.GetResponse();
				}
				catch
				{				    
					if(httpReq!=null)
					{
	                    httpReq.Abort();
		                httpReq=null;
                    }
					httpReq=(HttpWebRequest)System.Net.WebRequest.Create(StrUrl);
					httpReq.Method="GET";
					httpReq.Timeout = 3000;   //2020-01-13 default 100s 减少到3秒
					httpReq.KeepAlive = false;   //不保持session对象
					IWebProxy myProxy =  System.Net.WebRequest.GetSystemWebProxy();
					httpReq.Proxy=myProxy;
                    myReqh=(HttpWebResponse)httpReq.GetResponse();
				}
				myStreamh=myReqh.GetResponseStream();
				// FileMode.Create truncates any existing file at that path.
				loFs=new FileStream(StrFileName,FileMode.Create);
				//设定读取超时为2000ms(2s)
				myStreamh.ReadTimeout = DOWNLOAD_RESFILE_TIMEOUT;
				byte[] bytes = new byte[MAX_LENGTH_EACHTIME];
				readlen=0;
				// Reads up to 512 bytes at a time until Read returns 0 at the end of the body. A
				// stall longer than the 2 s read timeout throws and ends in the outer catch.
				readlen = myStreamh.Read(bytes,0,MAX_LENGTH_EACHTIME);
				while (readlen > 0)
				{
					loFs.Write(bytes, 0, readlen);
					readlen = myStreamh.Read(bytes,0,MAX_LENGTH_EACHTIME);
				}
				loFs.Close();
				myStreamh.Close();
                if (myReqh != null)
				{
				    myReqh.Close();
					myReqh = null;
				}
                if (httpReq != null)
				{
					httpReq.Abort();
					httpReq = null;
				}
                return true;
			}
			catch (Exception Ee)
			{
				if (myReqh != null)
				{
					myReqh.Close();
					myReqh = null;
				}
				if (httpReq != null)
				{
					httpReq.Abort();
					httpReq = null;
				}
				// The partial file is closed but left on disk.
				if(loFs!=null)
				{
				loFs.Close();
				}
				// errorInfo holds "OK" on success and the full exception text on failure.
				errorInfo=Ee.ToString();
				return false;
			}
		}

//下载URL
		public bool Download_ResumeBreakPoint(string StrUrl,string DirectName,int DownloadLength,out string errorInfo)
		{
		if(!StrUrl.StartsWith("https"))
		{
			StrUrl=System.Text.RegularExpressions.Regex.Replace(StrUrl,"^http:","https:");
		}
		if(Download_ResumeBreakPoint_sub(StrUrl,DirectName,DownloadLength,out errorInfo))
		{
              return true;
		}
		return false;
		}

//下载URL,支持断点续传

		public bool Download_ResumeBreakPoint_sub(string StrUrl,string DirectName,int DownloadLength,out string errorInfo)
		{
		    errorInfo = "OK";
            // DirectName is joined by plain concatenation, so it must already end with a path
            // separator.
            string FileNAME = DirectName + CreateFileName(StrUrl);

            FileStream myFs = null;
			ServicePointManager.DefaultConnectionLimit = 50;
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertiticate);//网络验证
			HttpWebRequest httpReq=null;
			HttpWebResponse myReqh=null;
			// secure https connection
			if(StrUrl.StartsWith("https"))
			{
				try
				{
					ServicePointManager.SecurityProtocol
						= SecurityProtocolType.Tls
						| SecurityProtocolType.Tls11
						| SecurityProtocolType.Tls12
						;
				}
				catch(System.Exception ecp)
				{
					errorInfo=ecp.ToString();
				    return false;
				}
			}
			
			try{
				Int64 nowLen=0;
				// Resuming happens only when the file exists and a non-zero expected length is
				// given. DownloadLength 0 means the size is unknown, and a fresh file is always
				// started.
				if(File.Exists(FileNAME)&& DownloadLength!=0)//检查文件是否存在,存在则打开文件；
				{
					myFs=File.OpenWrite(FileNAME);//文件打开
					nowLen=myFs.Length;
					if(nowLen<DownloadLength)
					{
						// Seeking nowLen from the freshly opened position 0 lands at the end, so
						// new bytes are appended; a 40,000-byte file with DownloadLength 100,000
						// resumes at byte 40,000.
						myFs.Seek(nowLen,SeekOrigin.Current);//设置到当前文件的尾处
					}
					else if(nowLen==DownloadLength)
					{
						//一般情况nowLen大于DownloadLength的可能性不存在,如果大于,则大于部分将被损失掉
						//比如说nowLen为100,突然断电,当你再次下载时,但文件大小有可能有变化,因此将会产生错误
						myFs.Close();
						// Reports completion and returns the local path in errorInfo without any
						// network request. Invoke is called on the event, so a handler must
						// already be set.
						ShowProgressPersentEvent.Invoke(100, 100);
                        errorInfo = FileNAME;
					    return true;//文档已下载成功
					}
					else//NowLen大于DownLoadLen,这种情况一般不存在,担心有意外情况,建议测试版可以采用；
					{
						myFs.Close();
						myFs=new FileStream(FileNAME,FileMode.Create); nowLen=0;
					}
				}		
				else
				{   
					myFs=new FileStream(FileNAME ,FileMode.Create); nowLen=0;					
				} 
			if(DownloadLength!=0 && nowLen==DownloadLength)//关于已经下载成功文档的重新下载问题；
			{
				myFs.Close();
				ShowProgressPersentEvent.Invoke(100, 100);
                errorInfo=FileNAME;
				return true;//文档已下载成功
			}

			Stream Streamh;
			byte[] bytes = new byte[MAX_LENGTH_EACHTIME];
			int readlen=0;
			String resultInfo=String.Empty;
            int oldper = 0;
			int maxn=DownloadLength;//temp store filelenth
			int currentn=(int)nowLen;
			int percent=0;
			try
			{
				httpReq=(HttpWebRequest)System.Net.WebRequest.Create(StrUrl);//创建HttpWebRequest对象
				httpReq.Method="GET";
				httpReq.Timeout = 3000;   //2020-01-13 default 100s 减少到3秒
				httpReq.KeepAlive = false;   //不保持session对象
				if(nowLen>0)
				{
                    // Asks the server for the bytes from nowLen to the end, matching the append
                    // position in the file; the cast limits the offset to int range.
                    httpReq.AddRange((int)nowLen);//设置Range值,与上面的writer.Seek用意相同,是为了定义远程文件读取位置
				}
				httpReq.Proxy=null;  //默认无代理
                myReqh=(HttpWebResponse)httpReq.GetResponse();
			}
			catch
			{				    
				if(httpReq!=null)
				{
	                httpReq.Abort();
		            httpReq=null;
                }
				httpReq=(HttpWebRequest)System.Net.WebRequest.Create(StrUrl);
				httpReq.Method="GET";
				httpReq.Timeout = 3000;   //2020-01-13 default 100s 减少到3秒
				httpReq.KeepAlive = false;   //不保持session对象
				if(nowLen>0)
				{
                    httpReq.AddRange((int)nowLen);//设置Range值,与上面的writer.Seek用意相同,是为了定义远程文件读取位置
				}
				IWebProxy myProxy =  System.Net.WebRequest.GetSystemWebProxy();
				httpReq.Proxy=myProxy;			
                myReqh=(HttpWebResponse)httpReq.GetResponse();
			}

			// A reply other than 206 Partial Content means the whole file is being sent, so the
			// file is emptied and the byte counter restarted before writing.
			if(nowLen>0 && myReqh.StatusCode!=HttpStatusCode.PartialContent)//服务器未按Range续传,发来整个文件,则从头写入
			{
				myFs.SetLength(0); currentn=0;
			}
			Streamh = myReqh.GetResponseStream();//向服务器请求,获得服务器的回应数据流 
			//设定读取超时为10000ms(10s)
			Streamh.ReadTimeout = DOWNLOAD_UPGRADEFILE_TIMEOUT;
			readlen=0;
			readlen = Streamh.Read (bytes, 0, MAX_LENGTH_EACHTIME);
			while (readlen  > 0)//读取远程文件通过循环；
			{
				currentn += readlen ;
				if(maxn!=0)
				{
				    // The percent is truncated to an integer, and events fire only when it rises,
				    // so there are at most about 100 updates. For example, 1,024,000 of 2,000,000
				    // bytes gives 51.2, reported as 51.
				    percent=(int)((currentn *1.0/ maxn) * 100.0);//计算进度条
                        if(percent>oldper)
                        {
                            oldper=percent;
                            resultInfo=GetLengthUnitInfo(currentn)+"/"+GetLengthUnitInfo(maxn);
                            ShowProgressInformationEvent.Invoke(CInfoStringName.GetInfoString("MultiPort_DownLoading_Info")+resultInfo);
				            ShowProgressPersentEvent.Invoke(100,percent);
                        }					
				}
				else
				{
					// With no known total, the size text is sent after every chunk and no percent
					// event is raised.
					resultInfo=GetLengthUnitInfo(currentn);
					ShowProgressInformationEvent.Invoke(CInfoStringName.GetInfoString("MultiPort_DownLoading_Info")+resultInfo);
				}
				    myFs.Write(bytes, 0, readlen); //向本地文件写入数据
                    readlen = Streamh.Read(bytes, 0, MAX_LENGTH_EACHTIME);//读取远程文件数据流；
			}
			myFs.Close();
			Streamh.Close();
            if (myReqh != null)
			{
				myReqh.Close();
				myReqh = null;
			}
            if (httpReq != null)
			{
				httpReq.Abort();
				httpReq = null;
			}
            // On success errorInfo carries the local file path rather than "OK", unlike
            // Download_ResourceFile_sub.
            errorInfo = FileNAME;
            return true;
			}
			catch(Exception Ex)
			{
				if (myReqh != null)
				{
					myReqh.Close();
					myReqh = null;
				}
				if (httpReq != null)
				{
					httpReq.Abort();
					httpReq = null;
				}
				if(myFs!=null)
				{
				myFs.Close();//URL失效时把FileStream关闭,以便续传文档时再打开
				}
				errorInfo=Ex.ToString();
				return false;
			}
		}

		/// <summary>
		/// The thresholds are strict, so exactly 1024 stays "1024.00Bytes" while 1536 gives
		/// "1.50KBytes"; "f2" formats with two decimals in the current culture.
		/// </summary>
		private String GetLengthUnitInfo(int totalNum)
		{
			String retLengthInfo=String.Empty;
			double p=totalNum;

			if(totalNum>1024*1024*1024)
			{
                p=totalNum * 1.0 / (1024 * 1024 * 1024);
				retLengthInfo=p.ToString("f2")+"GBytes";
			}
			else if(totalNum>1024*1024)
			{
                p=totalNum * 1.0 / (1024 * 1024);
				retLengthInfo=p.ToString("f2")+"MBytes";
			}
			else if(totalNum>1024)
			{
				p=totalNum * 1.0 / 1024;
				retLengthInfo=p.ToString("f2")+"KBytes";
			}
			else
			{
				p=totalNum;
				retLengthInfo=p.ToString("f2")+"Bytes";
			}
			return retLengthInfo;
		}

		/// <summary>
		/// If the URL has no "/", LastIndexOf returns -1 and the whole string is kept; any query
		/// string after the last "/" stays part of the name.
		/// </summary>
		public static string CreateFileName(string url)
		{
			return url.Substring(url.LastIndexOf("/") + 1).Trim();
		}
	}
}
