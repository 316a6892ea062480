/*
 * Contract for a set list host that gives its selection and insert position and can reload or
 * activate itself.
 */
using System.Collections.Generic;
using Cantabile.SetLists;

namespace Cantabile
{
    public interface ISetListSite
    {
        SetList GetSetList();
        IEnumerable<int> SelectedIndicies { get; }
        int InsertPosition { get; }
        void ReloadData();
        void ActivateSelf();
    }
}
