// Stand-in for the host program "Elwin" (no COM here): it finds a class by its [ProgId] or full name among the
// assemblies in its folder, as CreateObject would, and runs calls read from a file or standard input, one a line:
//   new <var> <ProgId>   set <var> <Property> <value>   get <var> <Property>   call <var> <Method> <args…>   warte <Sekunden>
// "$var" passes an object made before, "$var.Property.0.Field" a value within it, "$_" the last result; text given for
// a byte[] is taken as its UTF-8 bytes. Each result and each event the objects raise is printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ElwinHost
{
    public static class Program
    {
        static readonly Dictionary<string, object> Objekte = new Dictionary<string, object>();

        [STAThread]
        public static int Main(string[] args)
        {
            var eingabe = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
            string zeile;
            int fehler = 0;
            while ((zeile = eingabe.ReadLine()) != null)
            {
                var teile = Zerlegen(zeile);
                if (teile.Count == 0 || teile[0].StartsWith("#")) continue;
                Console.WriteLine("> " + zeile.Trim());
                try { Ausfuehren(teile); }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    Console.WriteLine("! " + ex.GetType().Name + ": " + ex.Message);
                    fehler++;
                }
            }
            return fehler == 0 ? 0 : 1;
        }

        static void Ausfuehren(List<string> t)
        {
            switch (t[0])
            {
                case "new":
                    var typ = FindeTyp(t[2]) ?? Type.GetType(t[2]) ?? throw new TypeLoadException("no class with ProgId or name " + t[2]);
                    // Unlike CreateObject, which looks the ProgId up in the registry and goes
                    // through COM, this builds the class in process with its public parameterless
                    // constructor, so it needs no registration and calls reach the .NET object
                    // directly.
                    var obj = Activator.CreateInstance(typ);
                    Objekte[t[1]] = obj;
                    Abonnieren(t[1], obj);
                    Console.WriteLine(t[1] + " = " + typ.FullName);
                    break;
                case "set":
                    var ziel = Objekte[t[1]];
                    var prop = ziel.GetType().GetProperty(t[2]);
                    var feld = ziel.GetType().GetField(t[2]);   // the generated SOAP types have public fields
                    if (prop != null) prop.SetValue(ziel, Umwandeln(t[3], prop.PropertyType));
                    else (feld ?? throw new MissingMemberException(t[2])).SetValue(ziel, Umwandeln(t[3], feld.FieldType));
                    break;
                case "get":
                    var quelle = Objekte[t[1]];
                    Ausgeben(Objekte["_"] = (quelle.GetType().GetProperty(t[2]) ?? throw new MissingMemberException(t[2])).GetValue(quelle));
                    break;
                case "call":
                    var o = Objekte[t[1]];
                    var werte = t.Skip(3).ToList();
                    MethodInfo methode = null;
                    object[] argumente = null;
                    foreach (var m in o.GetType().GetMethods().Where(m => m.Name == t[2] && m.GetParameters().Length == werte.Count)
                        .OrderByDescending(m => m.GetParameters().Count(x => x.ParameterType == typeof(string))))
                    {
                        try { argumente = werte.Select((w, i) => Umwandeln(w, m.GetParameters()[i].ParameterType)).ToArray(); methode = m; break; }
                        catch (Exception) { }
                    }
                    if (methode == null) throw new MissingMethodException(o.GetType().Name, t[2]);
                    var p = methode.GetParameters();
                    var ergebnis = methode.Invoke(o, argumente);
                    if (methode.ReturnType != typeof(void)) Objekte["_"] = ergebnis;
                    Ausgeben(ergebnis);
                    for (int i = 0; i < p.Length; i++)
                        if (p[i].ParameterType.IsByRef) { Console.Write("  " + p[i].Name + " = "); Ausgeben(argumente[i]); }
                    break;
                case "warte":
                    // lets events that a call caused arrive before the next line
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(t[1], System.Globalization.CultureInfo.InvariantCulture)));
                    break;
                default:
                    throw new ArgumentException("unknown command " + t[0]);
            }
        }

        static Type FindeTyp(string name)
        {
            var ordner = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var datei in Directory.GetFiles(ordner, "*.dll"))
                try { Assembly.LoadFrom(datei); } catch { }
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] typen;
                try { typen = asm.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { typen = ex.Types.Where(x => x != null).ToArray(); }
                foreach (var typ in typen)
                {
                    var progId = typ.GetCustomAttributes(typeof(ProgIdAttribute), false).OfType<ProgIdAttribute>().FirstOrDefault();
                    if (progId?.Value == name || typ.FullName == name) return typ;
                }
            }
            return null;
        }

        static object Umwandeln(string wert, Type typ)
        {
            if (typ.IsByRef) typ = typ.GetElementType();
            if (wert.StartsWith("$") && !wert.Contains(","))
            {
                // $var, or $var.Property.Property… with a number to pick from a list ($_ is the last result)
                var pfad = wert.Substring(1).Split('.');
                object o = Objekte[pfad[0]];
                foreach (var teil in pfad.Skip(1))
                    o = int.TryParse(teil, out int i) ? ((IList)o)[i] : o.GetType().GetProperty(teil)?.GetValue(o) ?? o.GetType().GetField(teil).GetValue(o);
                if (!typ.IsArray || o == null || typ.IsInstanceOfType(o)) return o;
            }
            if (wert == "null") return null;
            if (typ == typeof(object) || typ == typeof(string)) return wert;
            if (typ == typeof(byte[])) return Encoding.UTF8.GetBytes(wert);
            if (typ.IsEnum) return Enum.Parse(typ, wert, true);
            if (typ.IsArray)
            {
                var teile = wert.Split(',');
                var feld = Array.CreateInstance(typ.GetElementType(), teile.Length);
                for (int i = 0; i < teile.Length; i++) feld.SetValue(Umwandeln(teile[i], typ.GetElementType()), i);
                return feld;
            }
            return TypeDescriptor.GetConverter(typ).ConvertFromInvariantString(wert);
        }

        static void Ausgeben(object wert)
        {
            if (wert == null) { Console.WriteLine("null"); return; }
            var typ = wert.GetType();
            if (typ.IsPrimitive || typ.IsEnum || wert is string || wert is decimal || wert is DateTime) { Console.WriteLine(wert); return; }
            if (wert is IEnumerable liste && !(wert is byte[]))
            {
                Console.WriteLine(typ.Name + ":");
                foreach (var x in liste) { Console.Write("  - "); Ausgeben(x); }
                return;
            }
            Console.WriteLine(wert is byte[] ? Text(wert, 0) : Felder(wert, 0));
        }

        // An object's public properties and fields, each value on the same line (see Text).
        static string Felder(object wert, int tiefe)
        {
            var typ = wert.GetType();
            var sb = new StringBuilder(typ.Name + " {");
            foreach (var prop in typ.GetProperties().Where(x => x.GetIndexParameters().Length == 0))
            {
                object v;
                try { v = prop.GetValue(wert); } catch (Exception ex) { v = "<" + (ex.InnerException ?? ex).Message + ">"; }
                sb.Append(" " + prop.Name + "=" + Text(v, tiefe + 1));
            }
            foreach (var feld in typ.GetFields()) sb.Append(" " + feld.Name + "=" + Text(feld.GetValue(wert), tiefe + 1));
            return sb + " }";
        }

        // A value within a line: bytes as Base64, lists in brackets, an object that writes itself by its ToString
        // (its lines joined), any other object by its properties and fields, down to a few levels.
        static string Text(object v, int tiefe)
        {
            if (v == null) return "";
            if (v is byte[] bytes) return Convert.ToBase64String(bytes);
            if (v is IEnumerable liste && !(v is string)) return "[" + string.Join(", ", liste.Cast<object>().Select(x => Text(x, tiefe + 1))) + "]";
            var typ = v.GetType();
            if (typ.IsPrimitive || typ.IsEnum || v is string || v is decimal || v is DateTime || tiefe > 6
                || typ.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return string.Join("; ", v.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            return Felder(v, tiefe);
        }

        static void Abonnieren(string name, object obj)
        {
            var melden = typeof(Program).GetMethod(nameof(Ereignis), BindingFlags.NonPublic | BindingFlags.Static);
            foreach (var ev in obj.GetType().GetEvents())
            {
                var invoke = ev.EventHandlerType.GetMethod("Invoke");
                if (invoke.ReturnType != typeof(void)) continue;
                var parameter = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                var aufruf = Expression.Call(melden, Expression.Constant(name + "." + ev.Name),
                    Expression.NewArrayInit(typeof(object), parameter.Select(p => Expression.Convert(p, typeof(object)))));
                ev.AddEventHandler(obj, Expression.Lambda(ev.EventHandlerType, aufruf, parameter).Compile());
            }
        }

        static void Ereignis(string name, object[] argumente)
        {
            // One line at once: events come on other threads while the calls go on.
            var wert = argumente.Length == 1 ? argumente[0] : argumente;
            Console.WriteLine("event " + name + ": " + Text(wert, 0));
        }

        static List<string> Zerlegen(string zeile)
        {
            var teile = new List<string>();
            var sb = new StringBuilder();
            bool inAnf = false, hat = false;
            foreach (var c in zeile)
            {
                if (c == '"') { inAnf = !inAnf; hat = true; }
                else if (char.IsWhiteSpace(c) && !inAnf) { if (hat) teile.Add(sb.ToString()); sb.Clear(); hat = false; }
                else { sb.Append(c); hat = true; }
            }
            if (hat) teile.Add(sb.ToString());
            return teile;
        }
    }
}
