/*
 * Extension methods that send a value over an HTTP exchange or a WebSocket session. Strings go out
 * unchanged; any other object is turned into text by the static ObjectFormatter, which must be
 * assigned first or the call throws InvalidOperationException. The HTTP variants also pass the
 * same decoded string as a second argument.
 */
using System.Text;
using System.Threading.Tasks;
using Topten.GuiKit;

static class ObjectLogExtensions
{
    public static System.Func<object, string> ObjectFormatter;

    public static void LogObject(this HttpExchange This, object str)
    {
        if (str is string)
            This.Write((string)str, StringDecoder.GetString(1409973779));
        else
        {
            if (ObjectFormatter == null)
                throw new System.InvalidOperationException("Lua / Bee log function has not been registered");

            This.Write(ObjectFormatter(str), StringDecoder.GetString(1409973779));
        }
    }

    /// <summary>
    /// This method is not async, so a missing formatter throws at the call itself rather than
    /// faulting the returned task.
    /// </summary>
    public static System.Threading.Tasks.Task LogObjectAsync(this HttpExchange This, object str)
    {
        if (str is string)
            return This.WriteAsync((string)str, StringDecoder.GetString(1409973779));
        else
        {
            if (ObjectFormatter == null)
                throw new System.InvalidOperationException("Lua / Bee log function has not been registered");

            return This.WriteAsync(ObjectFormatter(str), StringDecoder.GetString(1409973779));
        }
    }

    public static void LogObject(this WebSocketSession This, object str)
    {
        if (str is string)
            This.Send((string)str);
        else
        {
            if (ObjectFormatter == null)
                throw new System.InvalidOperationException("Lua / Bee log function has not been registered");

            This.Send(ObjectFormatter(str));
        }
    }
}
