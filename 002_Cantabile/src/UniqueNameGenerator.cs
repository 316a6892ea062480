using System;

static class UniqueNameGenerator
{
    /// <summary>
    /// Returns the name unchanged when free, otherwise counts up from its trailing number until a
    /// free name is found.
    /// </summary>
    public static string GenerateUniqueName(string baseName, System.Func<string, bool> available)
    {
        if (available(baseName))
        {
            return baseName;
        }

        int iCount;
        String nameNoNumber = SplitNumberFromEnd(baseName, out iCount);
        // Counting starts one past the existing number, so "Song 2" tries "Song 3" first and a
        // name without a number tries "Song 2".
        iCount++;

        do
        {
            baseName =  string.Format("{0} {1}", nameNoNumber, iCount++);
        } while (!available(baseName));

        return baseName;
    }

    private static string SplitNumberFromEnd(string name, out int iCount)
    {
        iCount = 1;

        // Blank name?
        if (string.IsNullOrWhiteSpace(name))
        {
            return null;
        }

        int c = name.Length;

        // Extract number from end of name for 'name1' (etc...)
        while (c>0 && char.IsDigit(name[c - 1]))
        {
            c--;
        }

        // With no trailing digits the substring is empty and the count falls back to 1.
        if (!int.TryParse(name.Substring(c), out iCount))
            iCount = 1;

        // Strip any spaces between the name and the extracted number
        while (c>0 && name[c-1]==' ')
            c--;

        // Return name without the number
        return name.Substring(0, c);
    }
}
