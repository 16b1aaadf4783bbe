using System;
using Parse;
using System.Collections.Generic;
using SimpleJSON;

public class ParseErrorResponse
{
	public static readonly ParseErrorResponse Empty = new ParseErrorResponse ();
	private Parse.ParseException.ErrorCode errorCode;
	private String errorMessage;

	public ParseException.ErrorCode ErrorCode { get { return this.errorCode; } }

	public String ErrorMessage { get { return this.errorMessage; } }

	public int IntErrorCode { get { return (int)this.errorCode; } }

	public ParseErrorResponse (Dictionary<string, object> response)
	{
		// Throws if "code" or "message" is absent or not an int/string.
		this.errorCode = (Parse.ParseException.ErrorCode)(int)response ["code"];
		this.errorMessage = (string)response ["message"];

		// A failed server script arrives as ScriptError with its own code and message serialized
		// as JSON in the message; unpack them so callers see the script's code. If the message is
		// not JSON with a code and a message, the outer ScriptError values are kept.
		if (this.errorCode == ParseException.ErrorCode.ScriptError) {
			JSONNode parsed = null;
			try { parsed = JSON.Parse (this.errorMessage); } catch (Exception) { }

			if (parsed != null && parsed ["code"] != null && parsed ["message"] != null) {
				this.errorCode = (Parse.ParseException.ErrorCode)parsed ["code"].AsInt;
				this.errorMessage = (string)parsed ["message"];
			}
		}
	}

	public ParseErrorResponse (int code, String message)
	{
		this.errorCode = (Parse.ParseException.ErrorCode)code;
		this.errorMessage = message;
	}

	private ParseErrorResponse ()
	{
		// -1, outside the real error codes, marks the empty default (and errors that have no Parse code).
		this.errorCode = (ParseException.ErrorCode)(-1);
		this.errorMessage = string.Empty;
	}

	public override string ToString ()
	{
		return "ErrorCode: " + this.ErrorCode +
			", ErrorMessage: " + this.ErrorMessage +
			", IntErrorCode: " + this.IntErrorCode;
	}
}
