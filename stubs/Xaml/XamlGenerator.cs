// Stand-in for MAUI's XAML compiler, which cannot be had here. For each .xaml with x:Class it generates the
// partial class's InitializeComponent(): a field for each x:Name'd element, created there, with its event
// attributes joined to the code-behind's handlers and its {Binding Path} attributes bound (as are the root's);
// for a Shell, its items from the ShellContent elements and its flyout header and footer. Like XamlC it fails
// the build when a XAML names a project type that does not exist, or a StaticResource key that no XAML defines.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace GalmeVo.Stubs.Xaml
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        const string MauiNamespace = "http://schemas.microsoft.com/dotnet/2021/maui";
        const string XNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";

        static readonly DiagnosticDescriptor MissingType = new DiagnosticDescriptor(
            "GXAML01", "Type not found", "Type {0} not found", "Xaml", DiagnosticSeverity.Error, true);
        static readonly DiagnosticDescriptor MissingKey = new DiagnosticDescriptor(
            "GXAML02", "StaticResource not found", "StaticResource not found for key {0}", "Xaml", DiagnosticSeverity.Error, true);
        static readonly DiagnosticDescriptor BadXaml = new DiagnosticDescriptor(
            "GXAML03", "XAML not read", "{0}", "Xaml", DiagnosticSeverity.Error, true);

        static readonly Regex StaticResource = new Regex(@"\{StaticResource\s+([^}\s]+)\s*\}");
        static readonly Regex TypeReference = new Regex(@"\{(?:DataTemplate|x:Type)\s+(\w+):(\w+)\s*\}");
        static readonly Regex Binding = new Regex(@"^\{Binding\s+(?:Path=)?([\w.]+)\s*\}$");

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider
                .Where(file => file.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                .Select((file, token) => (file.Path, Text: file.GetText(token)?.ToString() ?? ""))
                .Collect();
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (output, input) => Generate(output, input.Left, input.Right));
        }

        static void Generate(SourceProductionContext output, ImmutableArray<(string Path, string Text)> files, Compilation compilation)
        {
            var documents = new List<(string Path, XDocument Document)>();
            foreach (var file in files)
            {
                try { documents.Add((file.Path, XDocument.Parse(file.Text, LoadOptions.SetLineInfo))); }
                catch (XmlException ex) { output.ReportDiagnostic(Diagnostic.Create(BadXaml, Location.None, file.Path + ": " + ex.Message)); }
            }
            var keys = new HashSet<string>(documents.SelectMany(d => d.Document.Descendants().Attributes(XName.Get("Key", XNamespace))).Select(a => a.Value));

            foreach (var (path, document) in documents)
            {
                var xaml = new XamlFile(path, compilation, output);
                foreach (var element in document.Descendants())
                {
                    if (element.Name.NamespaceName.StartsWith("clr-namespace:") && !element.Name.LocalName.Contains("."))
                        xaml.Resolve(element, element.Name.NamespaceName, element.Name.LocalName);
                    foreach (var attribute in element.Attributes())
                    {
                        if (attribute.Name == XName.Get("DataType", XNamespace) && attribute.Value.Contains(":"))
                            xaml.Resolve(element, attribute.Value.Split(':')[0], attribute.Value.Split(':')[1]);
                        foreach (Match match in TypeReference.Matches(attribute.Value))
                            xaml.Resolve(element, match.Groups[1].Value, match.Groups[2].Value);
                        foreach (Match match in StaticResource.Matches(attribute.Value))
                            if (!keys.Contains(match.Groups[1].Value))
                                output.ReportDiagnostic(Diagnostic.Create(MissingKey, xaml.Location(element), match.Groups[1].Value));
                    }
                }
                var className = document.Root?.Attribute(XName.Get("Class", XNamespace))?.Value;
                if (className != null)
                    output.AddSource(className + ".xaml.g.cs", xaml.GenerateClass(document.Root!, className));
            }
        }

        sealed class XamlFile
        {
            readonly string path;
            readonly Compilation compilation;
            readonly SourceProductionContext output;
            readonly StringBuilder fields = new StringBuilder(), body = new StringBuilder();

            public XamlFile(string path, Compilation compilation, SourceProductionContext output)
            {
                this.path = path;
                this.compilation = compilation;
                this.output = output;
            }

            public Location Location(XElement element)
            {
                var line = (IXmlLineInfo)element;
                var position = new LinePosition(Math.Max(line.LineNumber - 1, 0), Math.Max(line.LinePosition - 1, 0));
                return Microsoft.CodeAnalysis.Location.Create(path, new TextSpan(0, 0), new LinePositionSpan(position, position));
            }

            // A type that the XAML names, by its XML namespace (or a prefix of one) and its name.
            public INamedTypeSymbol? Resolve(XElement element, string namespaceOrPrefix, string name)
            {
                var xmlNamespace = namespaceOrPrefix.Contains(":") ? namespaceOrPrefix : element.GetNamespaceOfPrefix(namespaceOrPrefix)?.NamespaceName ?? "";
                string fullName;
                if (xmlNamespace == MauiNamespace) fullName = "Microsoft.Maui.Controls." + name;
                else if (xmlNamespace.StartsWith("clr-namespace:")) fullName = xmlNamespace.Substring(14).Split(';')[0] + "." + name;
                else return null;
                var type = compilation.GetTypeByMetadataName(fullName);
                if (type == null) output.ReportDiagnostic(Diagnostic.Create(MissingType, Location(element), fullName));
                return type;
            }

            public string GenerateClass(XElement root, string className)
            {
                var rootType = Resolve(root, root.Name.NamespaceName, root.Name.LocalName);
                Create(root, "this", rootType);
                foreach (var element in root.Descendants().Where(e => e.Attribute(XName.Get("Name", XNamespace)) != null))
                {
                    var name = element.Attribute(XName.Get("Name", XNamespace))!.Value;
                    var type = Resolve(element, element.Name.NamespaceName, element.Name.LocalName);
                    if (type == null) continue;
                    fields.AppendLine($"        private {Global(type)} {name};");
                    body.AppendLine($"            {name} = new {Global(type)}();");
                    Create(element, name, type);
                }
                if (root.Name.LocalName == "Shell") GenerateShell(root);

                var dot = className.LastIndexOf('.');
                return $@"// <auto-generated>by stubs/Xaml from {System.IO.Path.GetFileName(path)}</auto-generated>
#nullable disable
namespace {className.Substring(0, dot)}
{{
    partial class {className.Substring(dot + 1)}
    {{
{fields}
        private void InitializeComponent()
        {{
{body}        }}
    }}
}}
";
            }

            void GenerateShell(XElement shell)
            {
                foreach (var content in shell.Descendants(XName.Get("ShellContent", MauiNamespace)))
                {
                    var route = content.Attribute("Route")?.Value ?? content.Parent?.Attribute("Route")?.Value;
                    var template = TypeReference.Match(content.Attribute("ContentTemplate")?.Value ?? "");
                    var type = template.Success ? Resolve(content, template.Groups[1].Value, template.Groups[2].Value) : null;
                    if (type != null)
                        body.AppendLine($"            Items.Add(new global::Microsoft.Maui.Controls.ShellContent {{ Route = \"{route}\", ContentTemplate = new global::Microsoft.Maui.Controls.DataTemplate(typeof({Global(type)})) }});");
                }
                var header = shell.Element(XName.Get("Shell.FlyoutHeaderTemplate", MauiNamespace))?.Descendants().Skip(1).FirstOrDefault();
                var headerType = header == null ? null : Resolve(header, header.Name.NamespaceName, header.Name.LocalName);
                if (headerType != null) body.AppendLine($"            FlyoutHeader = new {Global(headerType)}();");

                var footer = shell.Element(XName.Get("Shell.FlyoutFooter", MauiNamespace))?.Descendants().FirstOrDefault(e => e.Attributes().Any(a => Binding.IsMatch(a.Value)));
                var footerType = footer == null ? null : Resolve(footer, footer.Name.NamespaceName, footer.Name.LocalName);
                if (footerType == null) return;
                body.AppendLine($"            var footer = new {Global(footerType)}();");
                Create(footer!, "footer", footerType);
                body.AppendLine("            FlyoutFooter = footer;");
            }

            // Joins an element's events to their handlers, binds its {Binding} attributes and sets its plain text ones.
            void Create(XElement element, string target, INamedTypeSymbol? type)
            {
                if (type == null) return;
                foreach (var attribute in element.Attributes().Where(a => a.Name.NamespaceName == "" && !a.Name.LocalName.Contains(".")))
                {
                    var name = attribute.Name.LocalName;
                    var member = Members(type).FirstOrDefault(m => m.Name == name);
                    var binding = Binding.Match(attribute.Value);
                    if (member is IEventSymbol)
                        body.AppendLine($"            {target}.{name} += {attribute.Value};");
                    else if (member is IPropertySymbol property && binding.Success)
                        body.AppendLine($"            Bind({target}, \"{name}\", \"{binding.Groups[1].Value}\");");
                    else if (member is IPropertySymbol text && text.SetMethod != null && text.Type.SpecialType == SpecialType.System_String && !attribute.Value.StartsWith("{"))
                        body.AppendLine($"            {target}.{name} = \"{attribute.Value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n")}\";");
                }
            }

            static IEnumerable<ISymbol> Members(INamedTypeSymbol? type)
            {
                for (; type != null; type = type.BaseType)
                    foreach (var member in type.GetMembers())
                        yield return member;
            }

            static string Global(INamedTypeSymbol type) => type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
        }
    }
}
