// The Nox framework: the developer console. Static methods marked [NoxCommand] (in the game or any assembly that
// uses the console) are its commands; a typed line
// "alias arg1 arg2" runs the command of that alias (or method name), its arguments converted to the parameters' types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class NoxCommandAttribute : Attribute
{
    public string Alias { get; set; }
    public string Description { get; set; }
}

public static class NoxConsole
{
    static Dictionary<string, MethodInfo> s_Commands;

    // The console's output.
    public static void Write(string message) => Debug.Log("[NoxConsole] " + message);

    // Runs a typed command line; false (with a message written) when it names no command or its arguments don't fit.
    // Missing string arguments come as empty strings, other missing ones take their defaults; the last string
    // parameter takes the rest of the line.
    public static bool Execute(string line)
    {
        string[] tokens = (line ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (tokens.Length == 0) return false;
        if (!Commands.TryGetValue(tokens[0].ToLowerInvariant(), out MethodInfo method))
        {
            Write($"Unknown command \"{tokens[0]}\"");
            return false;
        }

        ParameterInfo[] parameters = method.GetParameters();
        object[] arguments = new object[parameters.Length];
        int given = tokens.Length - 1;
        for (int i = 0; i < parameters.Length; i++)
        {
            ParameterInfo parameter = parameters[i];
            if (i < given)
            {
                bool takesRest = i == parameters.Length - 1 && parameter.ParameterType == typeof(string);
                string text = takesRest ? string.Join(" ", tokens, i + 1, given - i) : tokens[i + 1];
                if (!TryConvert(text, parameter.ParameterType, out arguments[i]))
                {
                    Write($"Invalid value \"{text}\" for {parameter.Name} ({parameter.ParameterType.Name})");
                    return false;
                }
            }
            else if (parameter.HasDefaultValue) arguments[i] = parameter.DefaultValue;
            else if (parameter.ParameterType == typeof(string)) arguments[i] = string.Empty;
            else
            {
                Write($"Missing {parameter.Name} ({parameter.ParameterType.Name}) for \"{tokens[0]}\"");
                return false;
            }
        }
        if (given > parameters.Length && (parameters.Length == 0 || parameters[parameters.Length - 1].ParameterType != typeof(string)))
        {
            Write($"Too many arguments for \"{tokens[0]}\"");
            return false;
        }

        try
        {
            method.Invoke(null, arguments);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException ?? e);
            return false;
        }
        return true;
    }

    static Dictionary<string, MethodInfo> Commands
    {
        get
        {
            if (s_Commands != null) return s_Commands;
            s_Commands = new Dictionary<string, MethodInfo>();
            Assembly console = typeof(NoxConsole).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != console && !assembly.GetReferencedAssemblies().Any(name => name.FullName == console.FullName)) continue;
                foreach (Type type in assembly.GetTypes())
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (method.GetCustomAttribute<NoxCommandAttribute>() is NoxCommandAttribute command)
                            s_Commands[(string.IsNullOrEmpty(command.Alias) ? method.Name : command.Alias).ToLowerInvariant()] = method;
            }
            return s_Commands;
        }
    }

    static bool TryConvert(string text, Type type, out object value)
    {
        value = null;
        try
        {
            if (type == typeof(string)) value = text;
            else if (type == typeof(bool))
            {
                string t = text.ToLowerInvariant();
                if (t == "true" || t == "1" || t == "on") value = true;
                else if (t == "false" || t == "0" || t == "off") value = false;
                else return false;
            }
            else if (type.IsEnum) value = Enum.Parse(type, text, true);
            else value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return true;
        }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
        {
            return false;
        }
    }
}
