/*
 * Passes a lookup to the registered IByteSink handlers in registration order; the first whose bfa
 * returns true supplies the result, otherwise t is null and false is returned.
 */
using System.Collections.Generic;

internal sealed class CompositeHandler : IByteSink
{
    private List<IByteSink> handlers = new List<IByteSink>();

    public CompositeHandler()
    {
    }

    public void Register( IByteSink task )
    {
        handlers.Add( task );
    }

    public bool bfa( string s, object[] a, out object t )
    {
        foreach( var r in handlers )
        {
            if( r.bfa( s, a, out t ) )
            {
                return true;
            }
        }

        // Reached when no handlers are registered or none matched, so the out parameter is still
        // assigned.
        t = null;
        return false;
    }

    public bool bfa( string s, out object t )
    {
        foreach( var r in handlers )
        {
            if( r.bfa( s, out t ) )
            {
                return true;
            }
        }

        t = null;
        return false;
    }
}
