using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Interfaces;
using CoDIA.Infrastructure.Interaction;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter
{
    /// <summary>
    /// Gives the adapter's unit symbol keys and its resource manager for language files; all
    /// members are read-only.
    /// </summary>
    public interface IFDTParameterAdapterPort
    {
        /// <summary>
        /// Der Schlüssel der Einheit des Symbols: Inch + 8 Bit;
        /// </summary>
        string Unit_Inch8 { get; }

        /// <summary>
        /// Der Schlüssel der Einheit des Symbols: Inch + 16 Bit;
        /// </summary>
        string Unit_Inch16 { get; }

        /// <summary>
        /// Der Ressource Manager für die Sprachdateien
        /// </summary>
        IResourceManager ResourceManager { get; }
    }
}
