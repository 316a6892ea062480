/// <summary>
/// View of one parameter row of a PluginInstance; every getter except the index accessors reads
/// through to the source by row, and the column is only stored and returned.
/// </summary>
public sealed class ValueCell
{
	private PluginInstance _source;

	private int _row;

	private int _column;

	internal ValueCell(PluginInstance source, int column, int row)
	{
		_source = source;
		_column = column;
		_row = row;
	}

	public int RowIndex()
	{
		return _row;
	}

	public int ColumnIndex()
	{
		return _column;
	}

	public string GetText()
	{
		return _source.GetParameterValueText(_row);
	}

	public bool IsSet()
	{
		return _source.HasParameter(_row);
	}

	public string GetLabel()
	{
		return _source.GetParameterDisplayValue(_row);
	}

	public int GetNumber()
	{
		return _source.GetParameterFlags(_row);
	}

	public string GetName()
	{
		return _source.GetParameterGroup(_row);
	}

	public string GetNameOfRow()
	{
		return _source.GetParameterUnitName(RowIndex());
	}

	public double GetDouble()
	{
		return _source.GetParameterValue(_row);
	}

	public void SetDouble(double value)
	{
		_source.SetParameterValue(_row, value);
	}

	public void Reset()
	{
		_source.ResetParameter(_row);
	}
}
