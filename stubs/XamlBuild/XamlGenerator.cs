// Stand-in of the Windows Phone SDK's XAML build step: for each XAML file with an x:Class, emits
// the partial class with a field for each x:Name and InitializeComponent(); for the application
// definition also Main, which starts the app on the console phone.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlBuild
{
    /// <summary>
    /// This stub's InitializeComponent loads the XAML and looks up each name again on every call.
    /// The SDK's generated version sets a _contentLoaded flag and returns at once on any later
    /// call.
    /// </summary>
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Imaging" };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml")).Combine(context.CompilationProvider);
            context.RegisterSourceOutput(files, (output, file) =>
            {
                XElement root = XElement.Parse(file.Left.GetText().ToString());
                string fullName = (string)root.Attribute(X + "Class");
                if (fullName == null)
                    return;
                string xamlName = System.IO.Path.GetFileName(file.Left.Path);
                int dot = fullName.LastIndexOf('.');
                var code = new StringBuilder();
                code.AppendLine("namespace " + fullName.Substring(0, dot) + " {");
                code.AppendLine("partial class " + fullName.Substring(dot + 1) + " {");
                var named = root.Descendants().Where(e => e.Attribute(X + "Name") != null).ToList();
                foreach (XElement element in named)
                    code.AppendLine("internal " + TypeOf(element.Name, file.Right) + " " + (string)element.Attribute(X + "Name") + ";");
                code.AppendLine("public void InitializeComponent() {");
                code.AppendLine("global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/" + file.Right.AssemblyName + ";component/" + xamlName + "\", global::System.UriKind.Relative));");
                foreach (XElement element in named)
                {
                    string name = (string)element.Attribute(X + "Name");
                    code.AppendLine("this." + name + " = (" + TypeOf(element.Name, file.Right) + ")this.FindName(\"" + name + "\");");
                }
                code.AppendLine("}");
                if (root.Name.LocalName == "Application")
                    code.AppendLine("public static void Main() { global::Microsoft.Phone.Shell.ConsolePhone.Run(() => new " + fullName.Substring(dot + 1) + "()); }");
                code.AppendLine("}");
                code.AppendLine("}");
                output.AddSource(xamlName + ".g.cs", code.ToString());
            });
        }

        /// <summary>The element's type: its clr-namespace, or the first platform namespace that has it.</summary>
        static string TypeOf(XName name, Compilation compilation)
        {
            string ns = name.NamespaceName;
            string full = ns.StartsWith("clr-namespace:")
                ? ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName
                : DefaultNamespaces.Select(n => n + "." + name.LocalName).FirstOrDefault(n => compilation.GetTypeByMetadataName(n) != null);
            return full == null ? "object" : "global::" + full;
        }
    }
}
