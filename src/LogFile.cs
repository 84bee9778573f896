using System;
using System.IO;


public class LogFile : IDisposable // creates the log
{
    /// <summary>
    /// Static, so every instance shares one stream. A new LogFile closes and replaces it, and
    /// disposing any instance closes it for all.
    /// </summary>
    public static FileStream logFileStream;

    public LogFile(string path)
    {
        if (logFileStream != null)
            logFileStream.Close();
        //Delete an existing log file, then create it.
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        logFileStream = File.Create(path);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (logFileStream != null)
            {
                logFileStream.Close();
            }
            logFileStream = null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void addToLog(string text)
    {
        // GetBytes writes no byte-order mark, even with true passed. No line break is added; call
        // logEndLine for that.
        Byte[] message = new System.Text.UTF8Encoding(true).GetBytes(text);
        logFileStream.Write(message, 0, message.Length);
    }

    public void logEndLine()
    {
        Byte[] line = System.Text.Encoding.ASCII.GetBytes(Environment.NewLine);
        logFileStream.Write(line, 0, line.Length);
    }

    public string removeComma(string source)
    {
        //Replaces certain characters so excel doesn't interpret it as part of a table
        string replaced = source.Replace(",", "-");
        // Line breaks are removed so each entry stays on one line of the log.
        replaced = replaced.Replace("\r\n", String.Empty);
        replaced = replaced.Replace("\n", String.Empty);
        replaced = replaced.Replace("\r", String.Empty);
        replaced = replaced.Replace("(", String.Empty);
        replaced = replaced.Replace(")", String.Empty);
        return replaced;
    }
}
