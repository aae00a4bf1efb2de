/*
 * Carries numbered error details through an exception. Each LocalException constructor fills an
 * ErrorCode record and writes a "code:issue" line through SystemLogger. Message then reports the
 * stored issue text.
 */
using System;
using System.Linq;

using System.Text;

[Serializable]
public class ErrorCode
{
    public int ID;
    public string Issue;
    public string Reason;
    public string Solution;

    public ErrorCode()
    {

    }
}

public class LocalException : Exception
{
    public ErrorCode Error { get; private set; }

    public string dialog = "";

    /// <summary>
    /// 未知异常的构造函数
    /// </summary>
    /// <param name="code"></param>
    public LocalException(int code)
    {
        // Error is still unset at this point, so a record is built holding only the code and a
        // generic issue text that includes the code.
        if (Error == null)
        {
            Error = new ErrorCode();
            Error.ID = code;
            Error.Issue = "未知错误：错误码（" + code + "）";
        }

        StringBuilder sb = new StringBuilder();
        sb.Append(code);
        sb.Append(":");
        sb.Append(Error.Issue);
        SystemLogger.Log(sb.ToString());
    }

    public LocalException(int code, string issue)
    {
        // A null or empty issue is replaced with a default text, so this overload's log line and
        // Message never show a blank issue.
        if (String.IsNullOrEmpty(issue))
        {
            issue = "未知错误";
        }

        Error = new ErrorCode();
        Error.ID = code;
        Error.Issue = issue;

        StringBuilder sb = new StringBuilder();
        sb.Append(code);
        sb.Append(":");
        sb.Append(issue);
        SystemLogger.Log(sb.ToString());
    }

    /// <summary>
    /// Only this overload stores Reason and Solution, but its log line still holds just the code
    /// and the issue.
    /// </summary>
    public LocalException(int code, string issue, string reason, string solution)
    {
        Error = new ErrorCode();
        Error.ID = code;
        Error.Issue = issue;
        Error.Reason = reason;
        Error.Solution = solution;

        StringBuilder sb = new StringBuilder();
        sb.Append(code);
        sb.Append(":");
        sb.Append(issue);
        SystemLogger.Log(sb.ToString());
    }

    /// <summary>
    /// Returns Error.Issue, so the issue text passed to the constructor, or generated by it,
    /// becomes the exception message.
    /// </summary>
    public override string Message
    {
        get
        {
            return this.Error.Issue;
        }
    }
}
