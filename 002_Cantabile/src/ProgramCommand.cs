/*
 * A command-kind binding point that stores a program number and, when triggered, reports that
 * number together with the load mode through the ProgramSelected callback. Its name is built from
 * the formatted program number. When a ProgramChoices provider is set, the "name" lookup returns a
 * choice source that reads and writes Program.
 */
using System;
using System.Collections.Generic;
using Cantabile.Bindings;
using Topten.JsonKit;

internal sealed class ProgramCommand : MidiLoadBehavior, INameHolder
{
    public Action<Cantabile.LoadMode, int> ProgramSelected;
    public Func<IEnumerable<(object id, string name)>> ProgramChoices;

    public ProgramCommand()
    {
        SetPointKind(BindingPointKind.Command);
    }

    /// <summary>
    /// The incoming value is ignored; any call fires the selection with the current Mode and
    /// Program.
    /// </summary>
    public override void SetValue(double d)
    {
        ProgramSelected?.Invoke(Mode, Program);
    }

    int _program;
    [Json("program"), SourceLine("Program", 23, Scope = ParameterEditorKind.IndexOrProgramNumber)]
    public int Program
    {
        get
        {
            return _program;
        }
        set
        {
            // Every set raises a change notification, even when the value is unchanged.
            _program = value;
            NotifyChanged();
        }
    }

    string INameHolder.GetName()
    {
        return "sdk-bank-program-button-" + ProgramNumbers.Format(_program);
    }

    public override object LookupValue(string property)
    {
        if (property == "name" && ProgramChoices != null)
        {
            return new ProgramValueSource(this);
        }

        return base.LookupValue(property);
    }

    sealed class ProgramValueSource : ChoiceItemBase, IAudioHost
    {
        ProgramCommand _model;

        public ProgramValueSource(ProgramCommand model)
        {
            _model = model;
        }

        public override object GetSelectedValue()
        {
            return _model.Program;
        }

        public void WriteProgram(object value)
        {
            // The value must be a boxed int, otherwise the cast throws.
            _model.Program = (int)value;
        }

        public override IEnumerable<(object, string)> GetChoices()
        {
            return _model.ProgramChoices();
        }

        public ParameterValueType GetValueType()
        {
            return ParameterValueType.BankedProgramNumber;
        }

        Range2 IAudioHost.GetRoute()
        {
            throw new NotSupportedException();
        }
    }

}
