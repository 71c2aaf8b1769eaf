/*
 * Evaluates by recursive descent. tokenize splits the text, then each method from parseOr down to
 * parsePrimary handles one precedence level, from || down to unary operators and parentheses.
 * tokens and position serve as the shared read cursor. Each binary level loops, so
 * equal-precedence operators group left to right. Parse errors raise FormatException, which
 * evaluateString turns into 0. The fields are reset on every call, so a resolver that calls back
 * into the same instance would overwrite them.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Integer expressions for book scripts, e.g. "(player + 2) >= Skill && Gold > 0". Names are
/// resolved through the lookup handed in. Comparisons and logic give 1 or 0; anything that does
/// not parse gives 0.
/// </summary>
public class LogicEvaluator {

	List<string> tokens;
	int position;
	Func<string, int> lookup;

	/// <summary>
	/// Two-character operators come before their one-character prefixes, so "&lt;=" is matched
	/// before "&lt;" and "==" before "=".
	/// </summary>
	static readonly string[] operators = { "&&", "||", "==", "!=", "<=", ">=", "<", ">", "=", "+", "-", "*", "/", "%", "!", "(", ")" };

	public int evaluateString(string raw, Func<string, int> resolver) {
		if (string.IsNullOrEmpty(raw)) {
			return 0;
		}
		try {
			tokens = tokenize(raw);
			position = 0;
			lookup = resolver;
			if (tokens.Count == 0) {
				return 0;
			}
			int result = parseOr();
			// Text left after a complete expression, e.g. "1 2", makes the result 0: parseOr reads
			// 1 and stops at position 1 of 2.
			if (position != tokens.Count) {
				return 0;
			}
			return result;
		} catch (FormatException) {
			return 0;
		}
	}

	/// <summary>
	/// Splits into numbers, names and operators. Names run over letters, digits, '_', '.', '$' and
	/// '#'.
	/// </summary>
	public List<string> tokenize(string raw) {
		List<string> result = new List<string>();
		int i = 0;
		while (i < raw.Length) {
			char c = raw[i];
			if (char.IsWhiteSpace(c)) {
				i++;
				continue;
			}
			if (char.IsDigit(c) || isNameChar(c)) {
				int start = i;
				// A token starting with a digit also takes the letters after it, so "2x" is one
				// token. parsePrimary then cannot read it as a number and hands it to the lookup.
				while (i < raw.Length && (char.IsLetterOrDigit(raw[i]) || isNameChar(raw[i]))) {
					i++;
				}
				result.Add(raw.Substring(start, i - start));
				continue;
			}
			string op = null;
			foreach (string candidate in operators) {
				if (string.CompareOrdinal(raw, i, candidate, 0, candidate.Length) == 0) {
					op = candidate;
					break;
				}
			}
			if (op == null) {
				throw new FormatException("unknown symbol " + c);
			}
			result.Add(op);
			i += op.Length;
		}
		return result;
	}

	static bool isNameChar(char c) {
		return char.IsLetter(c) || c == '_' || c == '.' || c == '$' || c == '#';
	}

	string peek() {
		return position < tokens.Count ? tokens[position] : null;
	}

	bool accept(string op) {
		if (peek() == op) {
			position++;
			return true;
		}
		return false;
	}

	int parseOr() {
		int left = parseAnd();
		while (accept("||")) {
			int right = parseAnd();
			left = (left != 0 || right != 0) ? 1 : 0;
		}
		return left;
	}

	int parseAnd() {
		int left = parseEquality();
		while (accept("&&")) {
			int right = parseEquality();
			left = (left != 0 && right != 0) ? 1 : 0;
		}
		return left;
	}

	int parseEquality() {
		int left = parseComparison();
		while (true) {
			// "=" compares like "==". A chain such as "a == b == c" compares c with the 0 or 1
			// from "a == b".
			if (accept("==") || accept("=")) {
				left = (left == parseComparison()) ? 1 : 0;
			} else if (accept("!=")) {
				left = (left != parseComparison()) ? 1 : 0;
			} else {
				return left;
			}
		}
	}

	int parseComparison() {
		int left = parseAdditive();
		while (true) {
			if (accept("<=")) {
				left = (left <= parseAdditive()) ? 1 : 0;
			} else if (accept(">=")) {
				left = (left >= parseAdditive()) ? 1 : 0;
			} else if (accept("<")) {
				left = (left < parseAdditive()) ? 1 : 0;
			} else if (accept(">")) {
				left = (left > parseAdditive()) ? 1 : 0;
			} else {
				return left;
			}
		}
	}

	int parseAdditive() {
		int left = parseTerm();
		while (true) {
			if (accept("+")) {
				left += parseTerm();
			} else if (accept("-")) {
				left -= parseTerm();
			} else {
				return left;
			}
		}
	}

	int parseTerm() {
		int left = parseUnary();
		while (true) {
			if (accept("*")) {
				left *= parseUnary();
			} else if (accept("/")) {
				// Division truncates toward zero; dividing by zero gives 0.
				int right = parseUnary();
				left = right == 0 ? 0 : left / right;
			} else if (accept("%")) {
				int right = parseUnary();
				// The remainder keeps the left side's sign, so -7 % 3 gives -1. Remainder by zero
				// gives 0, as division does.
				left = right == 0 ? 0 : left % right;
			} else {
				return left;
			}
		}
	}

	int parseUnary() {
		// Unary operators nest right to left, so "--3" gives 3 and "!!5" gives 1 (!5 is 0, then !0
		// is 1).
		if (accept("-")) return -parseUnary();
		if (accept("+")) return parseUnary();
		if (accept("!")) return parseUnary() == 0 ? 1 : 0;
		return parsePrimary();
	}

	int parsePrimary() {
		string token = peek();
		if (token == null) {
			throw new FormatException("unexpected end");
		}
		if (accept("(")) {
			int value = parseOr();
			if (!accept(")")) {
				throw new FormatException("missing )");
			}
			return value;
		}
		position++;
		int number;
		// NumberStyles.None accepts digits only, since signs are left to parseUnary. A number
		// beyond int range fails here and falls through to the lookup.
		if (int.TryParse(token, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out number)) {
			return number;
		}
		// An operator where a value belongs, as in "3 + *", is an error.
		if (Array.IndexOf(operators, token) >= 0) {
			throw new FormatException("unexpected " + token);
		}
		// With no resolver, every name reads as 0.
		return lookup != null ? lookup(token) : 0;
	}
}
