// The start: plays the Unity player's part for the engine stand-in. It builds the scenes, loads
// Menu_p, runs frames in real time and runs typed commands between frames (see README).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Register must come first: it gives each scene name its builder, including the Menu_p
        // that the next line loads.
        Scenes.Register();
        EngineHost.LoadScene("Menu_p");
        // Filled by the reader thread below and drained by the frame callback, so it has to be a
        // thread-safe queue.
        var typed = new ConcurrentQueue<string>();
        bool ended = false;
        // Console.ReadLine blocks, so reading runs off the frame thread; as a background thread it
        // won't keep the process alive once Run returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) typed.Enqueue(line);
            // When input ends, for example at the end of piped text, a quit is queued so the loop
            // stops as if it had been typed.
            typed.Enqueue("quit");
        }) { IsBackground = true }.Start();
        EngineHost.Run(() =>
        {
            // Drains every line queued since the last frame but stops at quit, leaving any later
            // lines unread.
            while (!ended && typed.TryDequeue(out string line))
            {
                if (line.Trim() == "quit") ended = true;
                else if (line.Trim().Length > 0) Console.WriteLine(Commands.Run(line));
            }
            return !ended;
        });
        EngineHost.Quit();
    }
}

/// <summary>Typed commands: Type.member paths to print, "= value" to set, "(args)" to call.</summary>
public static class Commands
{
    /// <summary>
    /// Lets paths reach private and static members as well as public instance ones.
    /// </summary>
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    public static string Run(string line)
    {
        try
        {
            line = line.Trim();
            if (line == "scene") return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            // Assignment is tried before call and path; the left side may hold no quote or '=', so
            // Lobby.instance.x = 5 splits into Lobby.instance.x and 5, while an '=' inside a
            // quoted call argument never counts.
            Match set = Regex.Match(line, @"^([^=""]+?)\s*=\s*(.*)$");
            if (set.Success)
            {
                (object target, string member) = Resolve(set.Groups[1].Value, true);
                // A Type here means the member is static, so the instance passed on is null.
                Type type = target as Type ?? target.GetType();
                object instance = target is Type ? null : target;
                FieldInfo f = type.GetField(member, Any);
                // Fields are tried before properties; a name that is neither leaves p null, and
                // the exception comes back as an error line.
                if (f != null) f.SetValue(instance, Value(set.Groups[2].Value, f.FieldType));
                else { PropertyInfo p = type.GetProperty(member, Any); p.SetValue(instance, Value(set.Groups[2].Value, p.PropertyType)); }
                // Resolves the full path again, so the printed value is the one read back after
                // the set.
                return Show(Resolve(set.Groups[1].Value, false).target);
            }
            // MyGameManager.instance.kiloFormat(1500) gives target MyGameManager.instance, method
            // kiloFormat and argument 1500; arguments may hold no parentheses.
            Match call = Regex.Match(line, @"^(.+)\.(\w+)\(([^()]*)\)$");
            if (call.Success)
            {
                object target = Resolve(call.Groups[1].Value, false).target;
                MethodInfo m = Method(target, call.Groups[2].Value, Split(call.Groups[3].Value), out object result);
                // Calling an IEnumerator method only builds the iterator, so it is started as a
                // coroutine on the target to run.
                if (result is IEnumerator routine) { ((MonoBehaviour)target).StartCoroutine(routine); return "started"; }
                return m.ReturnType == typeof(void) ? "ok" : Show(result);
            }
            return Show(Resolve(line, false).target);
        }
        catch (Exception e)
        {
            // Invoke wraps whatever the called method threw in TargetInvocationException, so the
            // inner exception is shown.
            Exception inner = e is TargetInvocationException t ? t.InnerException : e;
            return "error: " + inner.GetType().Name + ": " + inner.Message;
        }
    }

    /// <summary>Walks a path; with stopBeforeLast the last part is returned as a member name.</summary>
    static (object target, string member) Resolve(string path, bool stopBeforeLast)
    {
        // Splits on dots but keeps parenthesised arguments whole: a.f(1.5).b gives a, f(1.5) and
        // b.
        string[] parts = Regex.Matches(path, @"(?:\([^()]*\)|[^.(])+").Select(x => x.Value).ToArray();
        Type type = FindType(parts[0]);
        object current = type;
        // For a component type the walk starts from a live instance, preferring one active in the
        // hierarchy; with none it stays on the Type, so static members still resolve.
        if (typeof(Component).IsAssignableFrom(type))
        {
            Component live = EngineHost.Components().Where(type.IsInstanceOfType).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
            if (live) current = live;
        }
        int last = stopBeforeLast ? parts.Length - 1 : parts.Length;
        for (int i = 1; i < last; i++) current = Member(current, parts[i]);
        return (current, stopBeforeLast ? parts[last] : null);
    }

    static MethodInfo Method(object target, string name, string[] args, out object result)
    {
        Type type = target as Type ?? target.GetType();
        // An overload qualifies when the argument count lies between its required and total
        // parameter counts; the one with fewest string parameters wins, so 5 picks an int overload
        // over a string one, and no match makes First throw.
        MethodInfo m = type.GetMethods(Any).Where(x => x.Name == name && x.GetParameters().Length >= args.Length
                && x.GetParameters().Count(p => !p.IsOptional) <= args.Length)
            .OrderBy(x => x.GetParameters().Count(p => p.ParameterType == typeof(string))).First();
        result = m.Invoke(m.IsStatic ? null : target, m.GetParameters()
            .Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray());
        return m;
    }

    /// <summary>
    /// Each assembly is tried with the name as given, then under UnityEngine and UnityEngine.UI;
    /// the first hit wins.
    /// </summary>
    static Type FindType(string name) =>
        AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name) ?? a.GetType("UnityEngine.UI." + name))
            .FirstOrDefault(t => t != null) ?? throw new ArgumentException("unknown type " + name);

    static object Member(object target, string part)
    {
        // A part with parentheses is a call, and its result becomes the next object in the walk.
        Match call = Regex.Match(part, @"^(\w+)\(([^()]*)\)$");
        if (call.Success)
        {
            Method(target, call.Groups[1].Value, Split(call.Groups[2].Value), out object result);
            return result;
        }
        Match m = Regex.Match(part, @"^(\w+)(?:\[(\d+)\])?$");
        Type type = target as Type ?? target.GetType();
        object instance = target is Type ? null : target;
        string name = m.Groups[1].Value;
        FieldInfo f = type.GetField(name, Any);
        // Field first, then property; with neither, an ArgumentException names the member.
        object value = f != null ? f.GetValue(instance) : type.GetProperty(name, Any)?.GetValue(instance) ?? throw new ArgumentException("no member " + name);
        // An index reads through IList, so name[2] gives the third element.
        return m.Groups[2].Success ? ((IList)value)[int.Parse(m.Groups[2].Value)] : value;
    }

    /// <summary>
    /// Quoted strings stay whole even with commas inside, so "a,b", 3 gives two arguments.
    /// </summary>
    static string[] Split(string args) =>
        args.Trim().Length == 0 ? new string[0] : Regex.Matches(args, @"""(?:[^""\\]|\\.)*""|[^,]+").Select(x => x.Value.Trim()).ToArray();

    static object Value(string text, Type type)
    {
        text = text.Trim();
        if (text.StartsWith("\"")) return Regex.Unescape(text.Substring(1, text.Length - 2));
        if (text == "null") return null;
        // A dotted path given for an object parameter, such as Lobby.instance, is resolved to the
        // live object; primitives and strings never take this branch.
        if (Regex.IsMatch(text, @"^[A-Za-z_]\w*\.[\w.\[\]]+$") && !type.IsPrimitive && type != typeof(string)) return Resolve(text, false).target;
        if (type == typeof(string)) return text;
        if (type == typeof(Type)) return FindType(text);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static string Show(object value)
    {
        // Unity objects print as type and name, and as null once destroyed, through Unity's bool
        // test.
        if (value is UnityEngine.Object o) return o ? o.GetType().Name + " " + o.name : "null";
        // Collections print as bracketed lists with each element shown the same way; strings are
        // kept out so they don't print as characters.
        if (value is IEnumerable list && !(value is string)) return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
        return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
