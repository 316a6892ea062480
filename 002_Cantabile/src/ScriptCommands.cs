/*
 * Offers four binding actions: run an external script, run a UI command, show an alert and write a
 * log message. Each action hands back a fresh binding point that holds its own settings. The
 * parameter classes keep one or two strings whose setters call NotifyChanged, and they save those
 * strings under the keys given in their Json attributes. Each builds its display name by placing
 * its string between two fixed decoded pieces. The alert, log and execute points are object points
 * that forward any numeric value to SetObjectValue. The UI command point is a command point whose
 * editor gets its list of choices through IValueLookup and the nested accessor.
 */
using System.Collections.Generic;
using System;
using Cantabile.Bindings;
using Topten.JsonKit;

internal sealed class ScriptCommands : ValueBinding
{
    public ScriptCommands() : base(StringDecoder.GetString(1410069400), Localizer.Translate(StringDecoder.GetString(1410065942), null))
    {
    }

    [Action("execute", "External Script")]
    public IBindingTarget ExecuteScriptAction()
    {
        return new ExecuteParameter();
    }

    [Action("uiCommand", "UI Command")]
    public IBindingTarget UiCommandAction()
    {
        return new UiCommandParameter();
    }

    [Action("alert", "Display Alert")]
    public IBindingTarget AlertAction()
    {
        return new AlertParameter();
    }

    [Action("log", "Write Log Message")]
    public IBindingTarget LogAction()
    {
        return new LogParameter();
    }

    sealed class AlertParameter : BindingPoint, INameHolder
    {
        public AlertParameter()
        {
            SetPointKind(BindingPointKind.Object);
        }

        [Json("message")]
        [SourceLine("Message", 103, Scope = ParameterEditorKind.VariableString)]
        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyChanged(); }
        }
        string _message;

        public override void SetValue(double value)
        {
            // A numeric value is handed on as an object value rather than stored in Message.
            SetObjectValue(value);
        }

        string INameHolder.GetName()
        {
            // A null message adds nothing, since C# concatenates null as an empty string, so the
            // name is then just the two fixed pieces.
            return StringDecoder.GetString(1410066263) + _message + StringDecoder.GetString(1410066290);
        }
    }

    sealed class LogParameter : BindingPoint, INameHolder
    {
        public LogParameter()
        {
            SetPointKind(BindingPointKind.Object);
        }

        [Json("message")]
        [SourceLine("Message", 147, Scope = ParameterEditorKind.VariableString)]
        public string Message
        {
            get { return _message; }
            set { _message = value; NotifyChanged(); }
        }
        string _message;

        public override void SetValue(double value)
        {
            SetObjectValue(value);
        }

        string INameHolder.GetName()
        {
            return StringDecoder.GetString(1410066263) + _message + StringDecoder.GetString(1410066290);
        }
    }

    sealed class ExecuteParameter : BindingPoint, INameHolder
    {
        public ExecuteParameter()
        {
            SetPointKind(BindingPointKind.Object);
        }

        [Json("command")]
        [SourceLine("Command", 39, Scope = ParameterEditorKind.FilePicker)]
        public string Command
        {
            get { return _command; }
            set { _command = value; NotifyChanged(); }
        }
        string _command;

        /// <summary>
        /// This property has no Json attribute and is saved through StoredWorkingDirectory below.
        /// </summary>
        [SourceLine("Working Dir.", 47, Scope = ParameterEditorKind.DirectoryPicker, Hint = "workingDirectory")]
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set { _workingDirectory = value; NotifyChanged(); }
        }
        string _workingDirectory;

        [Json("workingDirectory")]
        string StoredWorkingDirectory
        {
            get
            {
                // The path is converted to a root-relative form with DataDirectory before saving,
                // and the setter applies the reverse expansion on load.
                return DataDirectory.ToRootRelativePath(_workingDirectory);
            }
            set
            {
                // Assigning through the public property rather than the field makes a load raise
                // NotifyChanged as well.
                WorkingDirectory = DataDirectory.ExpandRootToken(value);
            }
        }

        public override void SetValue(double value)
        {
            SetObjectValue(value);
        }

        string INameHolder.GetName()
        {
            return StringDecoder.GetString(1410066263) + _command + StringDecoder.GetString(1410066290);
        }
    }

    sealed class UiCommandParameter : BindingPoint, INameHolder, IValueLookup
    {
        public UiCommandParameter()
        {
            SetPointKind(BindingPointKind.Command);
        }

        [Json("command")]
        [SourceLine("Command", 195, Scope = ParameterEditorKind.Popup)]
        public string Command
        {
            get { return _command; }
            set { _command = value; NotifyChanged(); }
        }
        string _command;

        string INameHolder.GetName()
        {
            return StringDecoder.GetString(1410066263) + _command + StringDecoder.GetString(1410066290);
        }

        object IValueLookup.LookupValue(string schemaKey)
        {
            // Only one schema key is served, and any other key throws.
            if (schemaKey != StringDecoder.GetString(1410069453))
                throw new InvalidOperationException();

            // A new accessor is created for each lookup. It reads and writes Command on this point
            // directly, so edits made through it raise NotifyChanged.
            return new UiCommandAccessor(this);
        }

        internal sealed class UiCommandAccessor : IKeyedItems
        {
            UiCommandParameter _command;
            ICommandSource _source;
            public UiCommandAccessor(UiCommandParameter command)
            {
                _command = command;
                // The command source is the program's table of command names.
                _source = CommandNames.GetInstance();
            }

            public object ReadCommand()
            {
                return _command.Command;
            }

            public void WriteCommand(object val)
            {
                _command.Command = (string)val;
            }

            public IEnumerable<object> GetItems()
            {
                // The editor's choices come straight from the command source, and each option is a
                // command name string.
                return _source.GetCommands();
            }

            public string GetItemKey(object option)
            {
                // The option is cast to string, so a non-string option throws
                // InvalidCastException. The key returned is the label, not the raw name.
                return _source.CommandLabel((string)option);
            }
        }
    }

    /// <summary>
    /// The nested accessor relies on two members: GetCommands lists the names and CommandLabel
    /// gives one name's display text.
    /// </summary>
    public interface ICommandSource
    {
        bool IsValid(string s);
        string CommandLabel(string s);
        IEnumerable<string> GetCommands();
    }
}
