// Stand-in for the CAO engine, the provider's host: it creates the provider, prints each message
// that the provider fires, and drives it with the commands read from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CaoProv.LanroNor.NextageOpen;
using ORiN2.ManagedCaoProvBase;

namespace CaoHost
{
    public static class CaoHost
    {
        public static void Main()
        {
            var controller = new CaoManagedProvController();
            var variables = new Dictionary<string, CaoManagedProvVariableBase>();
            controller.OnMessage += message => Console.WriteLine("message {0} from {1} ({2}): {3}",
                message.Number, message.Source, message.Description, Show(message.Value));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    switch (words.FirstOrDefault())
                    {
                        case null:
                            break;
                        case "connect":
                            controller.Connect("NextageOpen", line.Trim().Substring(words[0].Length).Trim());
                            break;
                        case "names":
                            Console.WriteLine(Show(controller.get_VariableNames("")));
                            break;
                        case "get":
                        case "put":
                            CaoManagedProvVariableBase variable;
                            if (!variables.TryGetValue(words[1], out variable))
                                variables[words[1]] = variable = controller.AddVariable(words[1], "");
                            if (words[0] == "get")
                                Console.WriteLine(Show(variable.Value));
                            else
                                variable.Value = words[2] == "true" || words[2] == "false" ? (object)(words[2] == "true")
                                               : words[2].Contains(",") ? (object)Numbers(words[2]) : Numbers(words[2])[0];
                            break;
                        case "exec":
                            var args = words.Skip(2).Select(Numbers).ToArray();
                            Console.WriteLine(Show(controller.Execute(words[1], args.Length > 1 ? (object)args : args.FirstOrDefault())));
                            break;
                        case "disconnect":
                            controller.Disconnect();
                            break;
                        default:
                            Console.WriteLine("unknown command: " + words[0]);
                            break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0}: {1}", e.GetType().FullName, e.Message);
                }
            }
            controller.Disconnect();
            controller.Dispose();
        }

        private static double[] Numbers(string text)
        {
            return text.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
        }

        private static string Show(object value)
        {
            var array = value as Array;
            if (array != null)
                return "[" + string.Join(", ", array.Cast<object>().Select(Show)) + "]";
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
