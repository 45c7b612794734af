using System.Runtime.CompilerServices;

// The tests reach the program's internal classes (XmlSettings, SSRS's deploy and load, RdlReport's rules).
[assembly: InternalsVisibleTo("tests")]
