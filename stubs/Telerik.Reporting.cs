// Stand-in for the Telerik Reporting engine, which is not served by NuGet. CalcStops.cs and
// ONOFFDataObj.cs import these two namespaces and call nothing from them, so they stay empty.
namespace Telerik.Reporting
{
}

namespace Telerik.Reporting.Drawing
{
}
