/*
 * Keeps callbacks that RunTasks calls on each pass, dropping any that return false; the loop runs
 * backwards so a removal doesn't shift entries not yet visited.
 */
using System;
using System.Collections.Generic;

internal sealed class ConditionalTaskList
{
    public ConditionalTaskList()
    {
    }

    public void RunTasks()
    {
        for (int i = _members.Count - 1; i >= 0; i--)
        {
            if (!_members[i]())
            {
                _members.RemoveAt(i);
            }
        }
    }

    public void AddTask(Func<bool> fn)
    {
        _members.Add(fn);
    }

    public void RemoveTask(Func<bool> fn)
    {
        _members.RemoveAll(p => p == fn);
    }

    List<Func<bool>> _members = new List<Func<bool>>();
}
