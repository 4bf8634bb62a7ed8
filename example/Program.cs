// Plays the desktop client: logs in, prints the server's date, runs each SQL argument and prints
// every provider's records.
// Usage: example HOST PORT USER PASSWORD [SQL...]
using System;
using KNmRdeliBD;

var client = new KNmRdeli();
client.Set_Appserver(args[0], args[1]);
object data;
string error;
int code = client.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
if (code != 0)
{
    Console.WriteLine("login failed: " + code + " " + error);
    return;
}
Console.WriteLine("server date: " + client.BuscarFechaServidor());
for (int i = 4; i < args.Length; i++)
{
    int count = client.EjecutarSQL(new object[] { args[i] }, out data, out error);
    Console.WriteLine(args[i] + " => " + count + " [" + string.Join(", ", (object[])data) + "] " + error);
}
string names = (string)client.AS_GetProviderNames();
Console.WriteLine("providers: " + names);
foreach (string name in names.Split(',', StringSplitOptions.RemoveEmptyEntries))
{
    object parameters = DBNull.Value, owner = null;
    object records = client.AS_GetRecords(name, 0, out int recsOut, 0, "", ref parameters, ref owner);
    Console.WriteLine(name + ": " + recsOut + " records");
    Console.WriteLine(records);
}
client.Dispose();
