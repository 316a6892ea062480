/*
 * Stores two integer words and a list of child clip collections, and reads the data word as a
 * tagged value: bit 0x8000 clear means a plain number, set means two bytes whose product
 * GetSignedProduct returns.
 */
using System;
using System.Collections.Generic;

sealed class EncodedValue
{
    int _primaryWord;
    int _dataWord;
    IReadOnlyList<ClipCollection> _childItems = Array.Empty<ClipCollection>();

    public int GetPrimaryWord()
    {
        return _primaryWord;
    }

    public void SetPrimaryWord(int value)
    {
        _primaryWord = value;
    }

    public int GetDataWord()
    {
        return _dataWord;
    }

    public void SetDataWord(int value)
    {
        _dataWord = value;
    }

    public bool IsFlagged()
    {
        return (GetDataWord() & 0x8000) != 0;
    }

    public int GetUnflaggedValue()
    {
        if (IsFlagged())
            return 0;

        return GetDataWord();
    }

    /// <summary>
    /// Negates the high byte read as sbyte: 0xFF05 gives -(-1) = 1 and low byte 5, so the product
    /// is 5.0; an unflagged word yields 0 here.
    /// </summary>
    public int GetSignedHighByte()
    {
        if (!IsFlagged())
            return 0;

        return -(sbyte)(GetDataWord() >> 8);
    }

    public int GetLowByte()
    {
        if (!IsFlagged())
            return 0;

        return GetDataWord() & 0xFF;
    }

    public double GetSignedProduct()
    {
        return (double)GetSignedHighByte() * GetLowByte();
    }

    public IReadOnlyList<ClipCollection> GetChildItems()
    {
        return _childItems;
    }

    public void SetChildItems(IReadOnlyList<ClipCollection> value)
    {
        _childItems = value;
    }
}
