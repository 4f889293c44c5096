// Stand-in for CSLA .NET (see DataPortal.cs): validation rules and the common rules.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Csla.Validation
{
	/// <summary>A rule: true when the target's property is valid; a broken rule may set Description.</summary>
	public delegate bool RuleHandler(object target, RuleArgs e);

	public class RuleArgs
	{
		public RuleArgs(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; private set; }
		public string Description { get; set; }
	}

	public class ValidationException : Exception
	{
		public ValidationException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// An object's rules by property; checking a property's rules records which of them are broken.
	/// </summary>
	public class ValidationRules
	{
		private readonly object _Target;
		private readonly List<KeyValuePair<RuleHandler, RuleArgs>> _Rules = new List<KeyValuePair<RuleHandler, RuleArgs>>();
		private readonly Dictionary<RuleArgs, string> _Broken = new Dictionary<RuleArgs, string>();

		internal ValidationRules(object target)
		{
			_Target = target;
		}

		internal bool IsValid
		{
			get { return _Broken.Count == 0; }
		}

		/// <summary>The broken rules' descriptions, a line each.</summary>
		internal string BrokenRules
		{
			get { return string.Join(Environment.NewLine, _Broken.Values); }
		}

		public void AddRule(RuleHandler handler, string propertyName)
		{
			AddRule(handler, new RuleArgs(propertyName));
		}

		public void AddRule(RuleHandler handler, RuleArgs args)
		{
			_Rules.Add(new KeyValuePair<RuleHandler, RuleArgs>(handler, args));
		}

		public void AddInstanceRule(RuleHandler handler, RuleArgs args)
		{
			AddRule(handler, args);
		}

		public void CheckRules()
		{
			foreach (KeyValuePair<RuleHandler, RuleArgs> rule in _Rules)
				Check(rule);
		}

		internal void CheckRules(string propertyName)
		{
			foreach (KeyValuePair<RuleHandler, RuleArgs> rule in _Rules)
				if (rule.Value.PropertyName == propertyName)
					Check(rule);
		}

		private void Check(KeyValuePair<RuleHandler, RuleArgs> rule)
		{
			if (rule.Key(_Target, rule.Value))
				_Broken.Remove(rule.Value);
			else
				_Broken[rule.Value] = rule.Value.Description ?? rule.Value.PropertyName + " is not valid";
		}
	}

	public static class CommonRules
	{
		public enum RegExPatterns
		{
			Boolean
		}

		public class MaxLengthRuleArgs : RuleArgs
		{
			public MaxLengthRuleArgs(string propertyName, int maxLength) : base(propertyName)
			{
				MaxLength = maxLength;
			}

			public int MaxLength { get; private set; }
		}

		public class RegExRuleArgs : RuleArgs
		{
			public RegExRuleArgs(string propertyName, RegExPatterns pattern) : base(propertyName)
			{
				Pattern = pattern;
			}

			public RegExPatterns Pattern { get; private set; }
		}

		private static string Text(object target, RuleArgs e)
		{
			object value = target.GetType().GetProperty(e.PropertyName).GetValue(target, null);
			return value == null ? "" : value.ToString();
		}

		public static bool StringRequired(object target, RuleArgs e)
		{
			e.Description = e.PropertyName + " required";
			return Text(target, e).Length > 0;
		}

		public static bool StringMaxLength(object target, RuleArgs e)
		{
			int max = ((MaxLengthRuleArgs)e).MaxLength;
			e.Description = e.PropertyName + " can not exceed " + max + " characters";
			return Text(target, e).Length <= max;
		}

		public static bool RegExMatch(object target, RuleArgs e)
		{
			e.Description = e.PropertyName + " does not match the required pattern";
			// In this stub the pattern is never looked at: every RegExRuleArgs is checked against
			// the one fixed true/false expression below. In CSLA, RegExMatch tests the property's
			// text against the regular expression that its RegExRuleArgs holds.
			switch (((RegExRuleArgs)e).Pattern)
			{
				default:
					return Regex.IsMatch(Text(target, e), "^(?i:true|false)$");
			}
		}
	}
}
