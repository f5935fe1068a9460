using System.Runtime.CompilerServices;

// Testy (tests/CuttingDesigner.Tests) wywołują kreatory i klasy wewnętrzne programu
[assembly: InternalsVisibleTo("CuttingDesigner.Tests")]
