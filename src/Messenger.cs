/*
 * Static front end for string-keyed events with zero, one or two typed arguments. Adding and
 * removing listeners is passed straight to MessengerInternal. Each Broadcast first hands the event
 * and mode to MessengerInternal.OnBroadcasting, then fetches handlers of the exact delegate type
 * and invokes them in the returned order. The overloads that return values call each Func and pass
 * each result to returnCall. Overloads without a mode use MessengerInternal.DEFAULT_MODE.
 */
using System;
using System.Linq;
using UnityEngine;

public static class Messenger
{
    public static void AddListener( string eventType, Action handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    /// <summary>
    /// Registered under the same event name as Action listeners; Broadcast with a returnCall asks
    /// for Func&lt;TReturn&gt; handlers, while the plain Broadcast asks for Action handlers.
    /// </summary>
    public static void AddListener<TReturn>( string eventType, Func<TReturn> handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    public static void RemoveListener( string eventType, Action handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void RemoveListener<TReturn>( string eventType, Func<TReturn> handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void Broadcast( string eventType )
    {
        Broadcast( eventType, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast<TReturn>( string eventType, Action<TReturn> returnCall )
    {
        Broadcast( eventType, returnCall, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast( string eventType, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        // The handler list is fetched once, after OnBroadcasting has run.
        var handlers = MessengerInternal.GetInvocationList<Action>( eventType );
        foreach( var handler in handlers )
        {
            handler.Invoke();
        }
    }

    public static void Broadcast<TReturn>( string eventType, Action<TReturn> returnCall, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        var returns = MessengerInternal.GetInvocationList<Func<TReturn>>( eventType );

        // Select is lazy, so the calls interleave: handler 1, returnCall(r1), handler 2,
        // returnCall(r2).
        foreach( var result in returns.Select( d => d.Invoke() ) )
        {
            // Reached only when at least one handler exists, so a null returnCall throws only
            // then.
            returnCall.Invoke( result );
        }
    }
}

/// <summary>
/// Same scheme with one argument. T is fixed by the class, so Messenger&lt;int&gt; and
/// Messenger&lt;string&gt; ask for different delegate types even under one event name.
/// </summary>
public static class Messenger<T>
{
    public static void AddListener( string eventType, Action<T> handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    public static void AddListener<TReturn>( string eventType, Func<T, TReturn> handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    public static void RemoveListener( string eventType, Action<T> handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void RemoveListener<TReturn>( string eventType, Func<T, TReturn> handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void Broadcast( string eventType, T arg1 )
    {
        Broadcast( eventType, arg1, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast<TReturn>( string eventType, T arg1, Action<TReturn> returnCall )
    {
        Broadcast( eventType, arg1, returnCall, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast( string eventType, T arg1, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        // Every handler gets the same arg1.
        var handlers = MessengerInternal.GetInvocationList<Action<T>>( eventType );
        foreach( var handler in handlers )
        {
            handler.Invoke( arg1 );
        }
    }

    public static void Broadcast<TReturn>( string eventType, T arg1, Action<TReturn> returnCall, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        var returns = MessengerInternal.GetInvocationList<Func<T, TReturn>>( eventType );

        // The lambda captures arg1, so every handler gets the same value, and each result reaches
        // returnCall right after its handler runs.
        foreach( var result in returns.Select( d => d.Invoke( arg1 ) ) )
        {
            returnCall.Invoke( result );
        }
    }
}

/// <summary>
/// Same scheme with two arguments, looked up as Action&lt;T, U&gt; or Func&lt;T, U, TReturn&gt;.
/// </summary>
public static class Messenger<T, U>
{
    public static void AddListener( string eventType, Action<T, U> handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    public static void AddListener<TReturn>( string eventType, Func<T, U, TReturn> handler )
    {
        MessengerInternal.AddListener( eventType, handler );
    }

    public static void RemoveListener( string eventType, Action<T, U> handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void RemoveListener<TReturn>( string eventType, Func<T, U, TReturn> handler )
    {
        MessengerInternal.RemoveListener( eventType, handler );
    }

    public static void Broadcast( string eventType, T arg1, U arg2 )
    {
        Broadcast( eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast<TReturn>( string eventType, T arg1, U arg2, Action<TReturn> returnCall )
    {
        Broadcast( eventType, arg1, arg2, returnCall, MessengerInternal.DEFAULT_MODE );
    }

    public static void Broadcast( string eventType, T arg1, U arg2, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        // Handlers are invoked in the order GetInvocationList returns them, each with the same
        // arg1 and arg2.
        var handlers = MessengerInternal.GetInvocationList<Action<T, U>>( eventType );
        foreach( var handler in handlers )
        {
            handler.Invoke( arg1, arg2 );
        }
    }

    public static void Broadcast<TReturn>( string eventType, T arg1, U arg2, Action<TReturn> returnCall, MessengerMode mode )
    {
        MessengerInternal.OnBroadcasting( eventType, mode );

        var returns = MessengerInternal.GetInvocationList<Func<T, U, TReturn>>( eventType );

        // Handlers run lazily here too, each result reaching returnCall before the next handler is
        // called.
        foreach( TReturn result in returns.Select( d => d.Invoke( arg1, arg2 ) ) )
        {
            returnCall.Invoke( result );
        }
    }
}
