using System;
using System.Threading;
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace Torvator
{
	public class LogUtil
	{
		private static String logFormat = "{0} {1}/{2}: {3}";
		private static String dateFormat = "yyyy-MM-dd HH:mm:ss";
		/// <summary>
		/// Compared against GetFileSize, which is in KB, so 5 * 1024 KB is 5 MB.
		/// </summary>
		private static int MAXSIZE = 5 * 1024; // 5M
		private static Thread writeThread;
		private static readonly Queue<String> msgQueue;
		private static readonly String filePath;
		private static Boolean autoResetEventFlag = true;
		private static AutoResetEvent aEvent = new AutoResetEvent(false);
		private static Boolean keepRunning = true;

		private static Boolean enableLog2File = false;
		private static Boolean enableLog = true;
		private static Boolean debug = true;

		static LogUtil()
		{
			filePath = GetFilePath() + "/";

			PrintLog(filePath);
			writeThread = new Thread(new ThreadStart(WriteMsg));
			msgQueue = new Queue<String>();
			// The queue is assigned before Start so the worker thread never sees it unset.
			writeThread.Start();
		}

		public static void EnableLogWriter(Boolean flag)
        {
			enableLog2File = flag;
		}

		public static void EnableLog(Boolean flag)
        {
			enableLog = flag;
        }

		public static void EnableDebug(Boolean flag)
		{
			debug = flag;
		}

		public static void LogInfo(string tag, string msg)
		{
			String inMsg = String.Format(logFormat,
											DateTime.Now.ToString(dateFormat),
											"I",
											tag,
											msg);
			if (enableLog2File)
			{
				Monitor.Enter(msgQueue);
				msgQueue.Enqueue(inMsg);
				Monitor.Exit(msgQueue);
				if (autoResetEventFlag)
				{
					aEvent.Set();
				}
			}

			if (debug)
			{
				PrintLog(inMsg);
			}
		}

		public static void LogWarn(string tag, string msg)
		{
			String inMsg = String.Format(logFormat,
											DateTime.Now.ToString(dateFormat),
											"W",
											tag,
											msg);
			if (enableLog2File)
			{
				Monitor.Enter(msgQueue);
				msgQueue.Enqueue(inMsg);
				Monitor.Exit(msgQueue);
				if (autoResetEventFlag)
				{
					aEvent.Set();
				}
			}

			if (debug)
			{
				PrintLog(inMsg);
			}
		}

		public static void LogError(string tag, string msg)
		{
			String inMsg = String.Format(logFormat,
											DateTime.Now.ToString(dateFormat),
											"E",
											tag,
											msg);
			if (enableLog2File)
			{
				Monitor.Enter(msgQueue);
				msgQueue.Enqueue(inMsg);
				Monitor.Exit(msgQueue);
				if (autoResetEventFlag)
				{
					aEvent.Set();
				}
			}

			// Errors go to the console even when debug is off; only enableLog can silence them.
			PrintLog(inMsg);
		}

		public static void ExitThread()
        {
			keepRunning = false;
			// Wakes the worker if it is waiting, so it writes what is still queued and leaves its loop.
			aEvent.Set();
		}

		private static void WriteMsg()
		{
			// keepRunning is read before each pass, so the pass that starts after ExitThread still writes
			// the lines queued before it, and the thread then ends without waiting again.
			Boolean running = true;
			while (running)
			{
				running = keepRunning;
				if (enableLog2File)
				{
					// Loggers signal the event only while this is true, so it is cleared during a
					// write pass and set again just before waiting.
					autoResetEventFlag = false;
					StreamWriter writer = null;
					// An IO error, such as a full disk or a locked file, ends the pass and is printed;
					// the lines still queued wait for the next pass.
					Boolean failed = false;
					try
					{
						try
						{
							if (!Directory.Exists(filePath))
							{
								Directory.CreateDirectory(filePath);
							}
							String fileName = filePath + DateTime.Now.ToString("yyyy-MM-dd") + "-unity.log";
							writer = new StreamWriter(fileName, true);

							while (msgQueue.Count > 0)
							{
								Monitor.Enter(msgQueue);
								String msg = msgQueue.Dequeue();
								Monitor.Exit(msgQueue);
								writer.WriteLine(msg);

								// Past the limit, the file is copied to a backup, truncated by reopening
								// without append, then reopened for appending.
								if (GetFileSize(fileName) > MAXSIZE)
								{
									writer.Flush();
									writer.Close();
									CopyToBak(fileName);
									writer = new StreamWriter(fileName, false);
									writer.Write("");
									writer.Flush();
									writer.Close();
									writer = new StreamWriter(fileName, true);
								}
							}
							writer.Flush();
							writer.Close();
						}
						finally
						{
							// Closes the file after an error too; a write that failed fails again here.
							writer?.Close();
						}
					}
					catch (IOException e)
					{
						failed = true;
						PrintLog(e.Message);
					}
					autoResetEventFlag = true;
					// A line queued after the loop found the queue empty but before the flag was set did
					// not signal, so the queue is read again once the flag is set.
					Thread.MemoryBarrier();
					if (running && (failed || msgQueue.Count == 0))
					{
						aEvent.WaitOne();
					}
				}
				else
				{ 
					autoResetEventFlag = true;
					if (running)
					{
						aEvent.WaitOne();
					}
				}

            }

        }

		private static long GetFileSize(String fileName)
		{
			long len = 0;

			if (File.Exists(fileName)) /*存在此对文件*/
			{
				len = (new FileInfo(fileName).Length) / 1024;
				Console.WriteLine(len);
			}
			return len;
		}

		private static void CopyToBak(String sFileName)
		{
			int nPos = 0;
			String sBackupFileName = "";

			//遍历所有文件名，查找重复的备份文件，以确定新备份文件的索引
			do
			{
				++nPos;
				// Uses the first unused index from 1, so backups run name.1.BAK, name.2.BAK and so
				// on.
				sBackupFileName = sFileName + "." + nPos + ".BAK";

			} while (File.Exists(sBackupFileName));

			//复制文件
			File.Copy(sFileName, sBackupFileName);
		}

		private static void PrintLog(string log)
        {
			if (enableLog)
            {
				Debug.Log(log);
			}
        }

		public static String GetFilePath()
        {
			String path;
			if (Application.platform == RuntimePlatform.Android)
			{
				path = Application.persistentDataPath;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				// Drops the last five characters and then the final path segment, and appends
				// "/Documents".
				String dataPath = Application.dataPath; String appPath = dataPath.Substring(0, dataPath.Length - 5);
				path = appPath.Substring(0, appPath.LastIndexOf('/')) + "/Documents";
			}
			else
			{
				path = Application.dataPath; // For Windows, for mac file will save in the same path with .app
			}

			PrintLog("FilePath: " + path);

			return path;
		}
	}
}
