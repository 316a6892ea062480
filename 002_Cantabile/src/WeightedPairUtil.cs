/*
 * Produces cells with weights for a grid of the given rows and columns, in one of three patterns
 * chosen by its shape.
 */
using System;
using System.Collections.Generic;

internal static class WeightedPairUtil
{
    public static IEnumerable<WeightedPairUtil.WeightedCell> WeightedPairs(int rows, int columns)
    {
        if (rows == 1)
        {
            // A single row gives each column weight 1, e.g. 1x3 yields (0,0), (0,1), (0,2).
            for (int i = 0; i < columns; i++)
            {
                yield return new WeightedCell(0, i, 1f);
            }
        }
        else if (columns == 1 && rows > 1)
        {
            // A single column with several rows splits the weight evenly, e.g. 4 rows each get
            // 0.25.
            for (int i = 0; i < rows; i++)
            {
                yield return new WeightedCell(i, 0, 1f / rows);
            }
        }
        else
        {
            // Other shapes yield only the diagonal, weight 1, up to the smaller dimension: 2x3
            // yields (0,0) and (1,1). Zero or negative sizes yield nothing.
            for (int i = 0; i < Math.Min(rows, columns); i++)
            {
                yield return new WeightedCell(i, i, 1f);
            }
        }
    }

    public readonly record struct WeightedCell(int Row, int Column, float Weight);
}
