// Stand-in for Utage's scenario parameters: named values set and read by the game and the commands,
// and the boolean expressions that commands test against them.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Utage
{
    /// <summary>
    /// The scenario's parameters by name. No parameter sheet is read, so a name comes to exist when it
    /// is first set; a name never set reads as the type's default (0, empty string, false).
    /// </summary>
    public class AdvParamManager
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>Sets the value; false only for an empty name.</summary>
        public bool TrySetParameter(string key, object value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            _parameters[key] = value;
            return true;
        }

        public void SetParameter(string key, object value)
        {
            if (!TrySetParameter(key, value)) Debug.LogError("Utage: a parameter needs a name");
        }

        public void SetParameter<T>(string key, T value) => SetParameter(key, (object)value);

        public void SetParameterString(string key, string value) => SetParameter(key, value);

        public void SetParameterInt(string key, int value) => SetParameter(key, value);

        public void SetParameterBoolean(string key, bool value) => SetParameter(key, value);

        /// <summary>The value, or null for a name never set.</summary>
        public object GetParameter(string key)
        {
            object value;
            return key != null && _parameters.TryGetValue(key, out value) ? value : null;
        }

        public string GetParameterString(string key)
        {
            var value = GetParameter(key);
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetParameterInt(string key)
        {
            var value = GetParameter(key);
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Parses a boolean expression over parameters; a syntax error is in ErrorMsg.</summary>
        public ExpressionParser CreateExpressionBoolean(string exp) => new ExpressionParser(exp);

        /// <summary>Evaluates the expression against the current values; an expression with an error is false.</summary>
        public bool CalcExpressionBoolean(ExpressionParser exp)
        {
            if (exp.ErrorMsg != null)
            {
                Debug.LogError(exp.ErrorMsg);
                return false;
            }
            return ExpressionParser.ToBool(exp.Calc(GetParameter));
        }
    }

    /// <summary>Holds the settings that commands are built with: here, the default parameters.</summary>
    public class AdvSettingDataManager
    {
        public AdvParamManager DefaultParam { get; } = new AdvParamManager();
    }
}
