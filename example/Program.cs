/*
 * Builds a small list of key-value lines, looks up a key in different letter case, prints the list
 * as plain and comma-separated text, then saves it to a temporary file and loads it back.
 */
using System;
using System.IO;
using Brilara.Common;

CobStringList list = new CobStringList();
list.Add("Host=localhost");
list.Add("Port=8080");
list.Add("# plain line");

Console.WriteLine("Port: " + list.GetValue("PORT"));
Console.Write("Text:" + Environment.NewLine + list.Text);
Console.WriteLine("CommaText: " + list.CommaText);

string fileName = Path.Combine(Path.GetTempPath(), "cobstringlist-example.txt");
list.SaveToFile(fileName);
CobStringList loaded = new CobStringList();
loaded.LoadFromFile(fileName);
File.Delete(fileName);
Console.Write("Loaded back:" + Environment.NewLine + loaded.Text);
