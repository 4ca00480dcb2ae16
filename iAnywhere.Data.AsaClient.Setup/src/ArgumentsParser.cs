/*
 * Parses setup command-line arguments into flags and values, which callers read through the
 * properties after calling Parse. Parse walks the array in groups: each group starts with an
 * argument beginning with '/' or '-' and takes every following non-option argument as that
 * option's value. Options match case-insensitively in short or long form, are checked against a
 * table of options already seen, and are then stored. Any problem stops parsing, records a message
 * through SetError and returns false; a new call to Parse resets all state first.
 */
using System;
using System.Collections;
using System.Text;

namespace iAnywhere.Data.AsaClient.Setup
{
	internal sealed class ArgumentsParser
	{
		private bool _help;
		private bool _silent;
		private bool _install;

        private string _vsVersion;
		private string _asaVersion;
		private string _logFile;
		private string _error;

		public ArgumentsParser() 
		{
		}

		/// <summary>
		/// Returns true on success or when help is requested, and false after recording a message
		/// in Error. For example, "/asa 10.0 /vs 7.1" forms the groups [0..1] and [2..3], so
		/// ASAVersion becomes "10.0" and VSVersion becomes "7.1".
		/// </summary>
		public bool Parse(string[] args) 
		{
			// Every field is reset so that a repeated call keeps no values from an earlier parse.
			_help = false;
			_silent = false;
			_vsVersion = null;
			_asaVersion = null;
			_logFile = null;
			_install = true; // install by default
			_error = null;

			// If no arguments are specified, display help information.
			if (args.Length == 0) {
				_help = true;
				return true;
			}

			// start is the index of the current option and p becomes the index of its last value,
			// so p == start when the option has no value.
			int end;
			int start = 0;
			int p = 0;
			// The keys "i", "u", "s", "asa", "vs" and "log" mark options already seen, so a second
			// use in either form, such as "/a" after "/asa", is reported as a duplicate.
			Hashtable existingOpts = new Hashtable();

			while (start < args.Length) {
				p = start;

				// Is this element a command line option?
				if (!IsOption(args[start][0])) {
					SetError(ParsingError.UnrecognizedOpt, args[start]);
					return false;
				}

				// find the last value that follows this option
				for (end = start + 1; end < args.Length; end++) {
					if (IsOption(args[end][0])) {
						p = end - 1;
						break;
					}
					p = end;
				}

				// Options before this one have already been checked, but arguments after it are
				// never examined.
				if (IsOption("?", args[start]) || IsOption("help", args[start])) {
					_help = true;
					return true; // return immediately without parsing further settings
				} 
				else if (IsOption("i", args[start]) || IsOption("install", args[start])) {
					if (existingOpts.ContainsKey("i")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					_install = true;
					existingOpts["i"] = true;
				}
				else if (IsOption("u", args[start]) || IsOption("uninstall", args[start])) {
					if (existingOpts.ContainsKey("u")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					_install = false;
					existingOpts["u"] = true;
				}
				else if (IsOption("s", args[start]) || IsOption("silent", args[start])) {
					if (existingOpts.ContainsKey("s")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					_silent = true;
					existingOpts["s"] = true;
				}
				else if (IsOption("a", args[start]) || IsOption("asa", args[start])) {
					if (existingOpts.ContainsKey("asa")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					// p == start means no value followed, as in "/asa /vs 7.1".
					if (p == start) {
						SetError(ParsingError.EmptyASAVersion, null);
						return false;
					}

					// The value pieces are joined with no separator, so "/asa 10.0 .1234" yields
					// "10.0.1234".
					StringBuilder sb = new StringBuilder();
					for (int i = start + 1; i <= p; i++) {
						sb.Append(args[i]);
					}

					_asaVersion = sb.ToString();
					existingOpts["asa"] = _asaVersion;
				}
				else if (IsOption("v", args[start]) || IsOption("vs", args[start])) {
					if (existingOpts.ContainsKey("vs")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					if (p == start) {
						SetError(ParsingError.EmptyVSVersion, null);
						return false;
					}

					StringBuilder sb = new StringBuilder();
					for (int i = start + 1; i <= p; i++) {
						sb.Append(args[i]);
					}

					_vsVersion = sb.ToString();
					existingOpts["vs"] = _vsVersion;
				}
				else if (IsOption("l", args[start]) || IsOption("log", args[start])) {
					if (existingOpts.ContainsKey("log")) {
						SetError(ParsingError.DuplicateOpt, args[start]);
						return false;
					}

					if (p == start) {
						SetError(ParsingError.EmptyLogFile, null);
						return false;
					}

					StringBuilder sb = new StringBuilder();
					for (int i = start + 1; i <= p; i++) 
					{
						// rejoin a path that contains spaces
						if ( i > start + 1 ) 
						{
							// Pieces are joined with single spaces, so "/log My Logs\a.log" yields
							// "My Logs\a.log".
							sb.Append(" ");
						}
						sb.Append(args[i]);
					}

					_logFile = sb.ToString();
					existingOpts["log"] = _logFile;
				}
				else {
					// Reached by any argument that starts with '/' or '-' but matches no known
					// name, such as "/x".
					SetError(ParsingError.UnrecognizedOpt, args[start]);
					return false;
				}

				// Skips the consumed values, so the next pass begins at the next option or the
				// loop ends.
				start = p + 1;
			}

			return true;
		}

		/// <summary>
		/// Decides where groups split: any argument whose first character is '/' or '-' counts,
		/// including a value such as "-1".
		/// </summary>
		private bool IsOption(char ch) 
		{
			return ch == '/' || ch == '-';
		}

		/// <summary>
		/// Matches the whole argument case-insensitively, so "/ASA" and "-asa" match "asa" but
		/// "/asa:10" does not.
		/// </summary>
		private bool IsOption(string option, string arg) 
		{
			if (string.Compare("/" + option, arg, true) == 0 ||
				string.Compare("-" + option, arg, true) == 0
			) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true if /? or /help is specified
		/// </summary>
		public bool Help {
			get { return _help; }
		}

		/// <summary>
		/// Returns the Visual Studio version
		/// </summary>
		public string VSVersion {
			get { return _vsVersion; }
		}
		
		/// <summary>
		/// Returns the ASA version
		/// </summary>
		public string ASAVersion {
			get { return _asaVersion; }
		}

		/// <summary>
		/// Returns the log file name
		/// </summary>
		public string LogFile {
			get { return _logFile; }
		}

		/// <summary>
		/// Returns true if the /silent option is seen
		/// </summary>
		public bool Silient {
			get { return _silent; }
		}

		/// <summary>
		/// Returns true unless the /uninstall option is seen
		/// </summary>
		public bool Install {
			get { return _install; }
		}

		/// <summary>
		/// Returns the error message
		/// </summary>
		public string Error {
			get { return _error; }
		}

		private enum ParsingError {
			UnrecognizedOpt = 0,
            DuplicateOpt = 1,
            EmptyASAVersion = 2,
			EmptyVSVersion = 3,
			EmptyLogFile = 4
		}

		/// <summary>
		/// Only UnrecognizedOpt and DuplicateOpt use option; the other kinds are passed null and
		/// get fixed text.
		/// </summary>
		private void SetError(ParsingError err, string option) {
			if (err == ParsingError.UnrecognizedOpt) {
				_error = String.Format(
					"Unrecognized command-line option: '{0}'",
					option
				);
			}
			else if (err == ParsingError.DuplicateOpt) {
				_error = String.Format(
					"Duplicate command-line option: '{0}'",
					option
				);
			} 
			else if (err == ParsingError.EmptyASAVersion) {
				_error = "ASA version is not specified";
			}
			else if (err == ParsingError.EmptyVSVersion) {
				_error = "Visual Studio version is not specified";
			}
			else if (err == ParsingError.EmptyLogFile) {
				_error = "Log file is not specified";
			}
		}

	}
}
