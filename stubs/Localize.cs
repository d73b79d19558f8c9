// Stand-in for the localization library (ULocalization): the values of key=value lines in
// Resources/localization.txt, formatted with the arguments.
using System.Collections.Generic;
using UnityEngine;

namespace ULocalization {
	public static class Localize {
		static Dictionary<string, string> _values;

		public static string GetValue(string key, params object[] args) {
			if (_values == null) {
				_values = new Dictionary<string, string>();
				foreach (string line in Resources.Load<TextAsset>("localization").text.Split('\n')) {
					int equals = line.IndexOf('=');
					if (equals > 0) {
						_values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
					}
				}
			}
			string value;
			return string.Format(_values.TryGetValue(key, out value) ? value : key, args);
		}
	}
}
