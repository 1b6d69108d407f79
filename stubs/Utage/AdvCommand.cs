// Stand-in for Utage's scenario commands: the base class that reads a row's cells, the sheet's
// column names, and the parser that turns a command id into a command (built-in or custom).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Utage
{
    /// <summary>The columns of a scenario sheet.</summary>
    public enum AdvColumnName
    {
        Command,
        Arg1,
        Arg2,
        Arg3,
        Arg4,
        Arg5,
        Arg6,
        Text,
        PageCtrl,
        WaitType,
        WindowType,
    }

    public static class AdvColumnNameExtensions
    {
        private static readonly Dictionary<AdvColumnName, string> Names
            = Enum.GetValues(typeof(AdvColumnName)).Cast<AdvColumnName>().ToDictionary(c => c, c => c.ToString());

        /// <summary>The column's name, as the sheet's header writes it.</summary>
        public static string QuickToString(this AdvColumnName column) => Names[column];
    }

    /// <summary>One command of a scenario, built from its sheet row.</summary>
    public abstract class AdvCommand
    {
        protected AdvCommand(StringGridRow row)
        {
            RowData = row;
        }

        public StringGridRow RowData { get; }

        /// <summary>The thread running this command; the engine sets it before DoCommand.</summary>
        public AdvScenarioThread CurrentTread { get; internal set; }

        public abstract void DoCommand(AdvEngine engine);

        /// <summary>True while the command holds the scenario; the engine asks again each frame.</summary>
        public virtual bool Wait(AdvEngine engine) => false;

        /// <summary>The labels this command may jump to.</summary>
        public virtual string[] GetJumpLabels() => null;

        /// <summary>The cell of the column converted to T; an empty or absent cell gives the default.</summary>
        public T ParseCellOptional<T>(AdvColumnName columnName, T defaultVal)
        {
            string cell;
            if (RowData == null || !RowData.TryGetCell(columnName.QuickToString(), out cell) || cell.Length == 0) return defaultVal;
            try
            {
                var type = typeof(T);
                if (type == typeof(string)) return (T)(object)cell;
                if (type.IsEnum) return (T)Enum.Parse(type, cell, true);
                if (type == typeof(bool)) return (T)(object)bool.Parse(cell);
                return (T)Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                Debug.LogError(ToErrorString($"{columnName} '{cell}' is not a {typeof(T).Name}"));
                return defaultVal;
            }
        }

        /// <summary>A label cell: "*Label" or "Label" gives "Label"; an empty cell gives "".</summary>
        public string ParseScenarioLabel(AdvColumnName columnName)
        {
            var label = ParseCellOptional(columnName, string.Empty);
            return label.StartsWith("*") ? label.Substring(1) : label;
        }

        /// <summary>The message with the row it comes from.</summary>
        public string ToErrorString(string msg) => $"{msg}\n{RowData}";
    }

    public delegate void CreateCustomCommandFromID(string id, StringGridRow row, AdvSettingDataManager dataManager, ref AdvCommand command);

    /// <summary>Turns a command id and its row into a command: a built-in one, else what the custom creators make.</summary>
    public static class AdvCommandParser
    {
        /// <summary>Custom command creators (registered by AdvCustomCommandManager.OnBootInit).</summary>
        public static CreateCustomCommandFromID OnCreateCustomCommandFromID;

        /// <summary>Built-in ids: "" and Text, Character, Selection, SelectionEnd, SendMessageByName. Null for an unknown id.</summary>
        public static AdvCommand CreateCommand(string id, StringGridRow row, AdvSettingDataManager dataManager)
        {
            AdvCommand command = null;
            switch (id ?? string.Empty)
            {
                case "":
                case "Text":
                    command = new AdvCommandText(row, dataManager); break;
                case "Character":
                    command = new AdvCommandCharacter(row, dataManager); break;
                case "Selection":
                    command = new AdvCommandSelection(row, dataManager); break;
                case "SelectionEnd":
                    command = new AdvCommandSelectionEnd(row, dataManager); break;
                case "SendMessageByName":
                    command = new AdvCommandSendMessageByName(row, dataManager); break;
                default:
                    OnCreateCustomCommandFromID?.Invoke(id, row, dataManager, ref command);
                    break;
            }
            if (command == null) Debug.LogError($"Utage: unknown command {id}");
            return command;
        }

        /// <summary>A one-row sheet with every column: Command = id, then Arg1..Arg6 and Text from args in order.</summary>
        public static StringGridRow CreateRow(string id, params string[] args)
        {
            var columns = Enum.GetValues(typeof(AdvColumnName)).Cast<AdvColumnName>().ToList();
            var row = new StringGridRow(new StringGrid(columns.Select(c => c.QuickToString())), 0);
            var cells = Enumerable.Repeat(string.Empty, columns.Count).ToList();
            cells[(int)AdvColumnName.Command] = id ?? string.Empty;
            for (var i = 0; i < args.Length && i + 1 <= (int)AdvColumnName.Text; i++) cells[i + 1] = args[i] ?? string.Empty;
            row.InitFromStringList(cells);
            return row;
        }
    }

    /// <summary>Registers the game's custom commands when the engine boots (override OnBootInit).</summary>
    public abstract class AdvCustomCommandManager : MonoBehaviour
    {
        public abstract void OnBootInit();

        /// <summary>Called when the engine starts a new game.</summary>
        public abstract void OnClear();
    }
}
