// Uses LogUtil as a game script would: logs to the console and to the day's log file, then ends
// the writer thread so that the program can quit.
using Torvator;

LogUtil.EnableLogWriter(true);
LogUtil.LogInfo("Example", "game started");
LogUtil.LogWarn("Example", "low on memory");
LogUtil.LogError("Example", "could not load the level");
LogUtil.EnableDebug(false);
LogUtil.LogInfo("Example", "only in the file");
LogUtil.ExitThread();
