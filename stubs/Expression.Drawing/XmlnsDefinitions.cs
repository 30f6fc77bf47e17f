// Stand-in for Microsoft.Expression.Drawing: a minimal replacement, not the real library.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]
