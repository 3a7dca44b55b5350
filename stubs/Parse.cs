// Stand-in for the Parse SDK and the game's server (Parse): plain. A query's rows come from
// <class>.json in the rows folder (setting PARSE_ROWS, else parse/ beside the program); without
// that file the task faults with a ParseException, as a server out of reach would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse {

public class ParseException : Exception {
	public enum ErrorCode { ConnectionFailed = 100 }

	public ErrorCode Code { get; private set; }

	public ParseException(ErrorCode code, string message) : base(message) {
		Code = code;
	}
}

public class ParseObject {
	public static string rowsFolder = Environment.GetEnvironmentVariable("PARSE_ROWS") ?? Path.Combine(AppContext.BaseDirectory, "parse");

	private readonly Dictionary<string, JsonElement> fields;

	internal ParseObject(Dictionary<string, JsonElement> fields) {
		this.fields = fields;
	}

	public object this[string key] {
		get { return fields[key].ToString(); }
	}

	public T Get<T>(string key) {
		return (T)Convert.ChangeType(fields[key].ToString(), typeof(T), System.Globalization.CultureInfo.InvariantCulture);
	}

	public static ParseQuery<ParseObject> GetQuery(string className) {
		return new ParseQuery<ParseObject>(className);
	}
}

public class ParseQuery<T> where T : ParseObject {
	private readonly string className;

	internal ParseQuery(string className) {
		this.className = className;
	}

	public Task<IEnumerable<T>> FindAsync() {
		string file = Path.Combine(ParseObject.rowsFolder, className + ".json");
		return Task.Run(() => {
			if(!File.Exists(file)) {
				throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "the server can't be reached");
			}
			List<Dictionary<string, JsonElement>> rows = JsonSerializer.Deserialize<List<Dictionary<string, JsonElement>>>(File.ReadAllText(file));
			return rows.Select(row => (T)new ParseObject(row));
		});
	}
}

}
