using System;
using CoDIA.Services.Extension.Fdt.Topology;
using CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Frameworks.BasicDataObjects;

namespace ZenbeFen.Components.CoDIAbased.FDTParameterAdapter.ProvidedService.ProtocolSpecific
{
    /// <summary>
    /// Interface für ein modulartiges Plugin der Feldbus-spezifischen Informationen.
    /// </summary>
    public interface IProtocolSpecifics
    {
        /// <summary>
        /// Fordert Bus-Informationen asynchron vom Feldbus ab. 
        /// Für FF dazu aufgerufen. wird: Control Procedures im Topology View ausgewählt wird oder ein Network, ein Gateway oder ein Device im E-Block Diagram View selektiert wird.
        /// Für Profibus dazu aufgerufen wird: Control Procedures im Topology View ausgewählt wird oder Gateway im E-Block Diagram View selektiert wird.
        /// </summary>
        /// <param name="context">Der ousführende Sequence-Emulations-Kontext.</param>
        /// <param name="main">Die Schnittstellen-Implementierung des FDT-Parameter-Adapters.</param>
        void Sequence_GetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main);

        /// <summary>
        /// Setzt Bus-Informationen asynchron im Feldbus. 
        /// </summary>
        /// <param name="context">Der ousführende Sequence-Emulations-Kontext.</param>
        /// <param name="main">Die Schnittstellen-Implementierung des FDT-Parameter-Adapters.</param>
        /// <param name="xmlDoc">Das vom Usecase geänderter XML als String übergeben</param>
        void Sequence_SetBusInformationXMLDocument(SequenceContext context, FDTParameterAdapter main, string xmlDoc);

        /// <summary>
        /// Fordert Prozesskanalidentifikatoren vom Feldgerät asynchron an.
        /// Für Profibus dazu aufgerufen wird: Control Procedures Node of Topology View wird selektiert,... 
        /// Für FF dazu aufgerufen wird: Control Procedures Node of Topology View wird selektiert, E-Block Diagram,
        /// Calling Node, Process Node, Calling Functions wird abgearbeitet.
        /// </summary>
        /// <param name="context">Der ousführende Sequence-Emulations-Kontext.</param>
        /// <param name="main">Die Schnittstellen-Implementierung des FDT-Parameter-Adapters.</param>
        void Sequence_GetProcessChannelIdentifiers(SequenceContext context, FDTParameterAdapter main);

        /// <summary>
        /// Fordert vom angegeben Feldgerät Kanalparameter Asynchron an. 
        /// Für  FF dazu aufgerufen wird: Calling Node, Timeoutsettings, Simmulation Module ...
        /// Für Profibus dazu aufgerufen wird: Process Node of Control Procedures... 
        /// </summary>
        /// <param name="context">Der ousführende Sequence-Emulations-Kontext.</param>
        /// <param name="main">Die Schnittstellen-Implementierung des FDT-Parameter-Adapters.</param>
        /// <param name="dtmChannel">Der anzusprechende Prozesskanal.</param>
        /// <param name="parameter">Die anzufordernden Feldbus-spezifischen Prozesskanalparameter.</param>
        void Sequence_GetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, GetRequestParameter parameter);

        /// <summary>
        /// Setzt am angegeben Feldgerät Kanalparameter Asynchron. 
        /// Für  FF dazu aufgerufen wird: Process Proxy Node, Process Module ... 
        /// Für Profibus dazu aufgerufen wird: Process Node of Control Procedures... 
        /// </summary>
        /// <param name="context">Der ousführende Sequence-Emulations-Kontext.</param>
        /// <param name="main">Die Schnittstellen-Implementierung des FDT-Parameter-Adapters.</param>
        /// <param name="dtmChannel">Der anzusprechende Prozesskanal.</param>
        void Sequence_SetChannelParameterRequest(SequenceContext context, FDTParameterAdapter main, DtmChannel dtmChannel, SetRequestParameter parameter);

        /// <summary>
        /// Gibt den ProtocolSpecifics ProfibusDatasetContainer zurück
        /// </summary>
        /// <returns>gibt den ProtocolSpecifics ProfibusDatasetContainer zurück</returns>
        BasicDataObjectContainerBase GetDatasetContainer();
    }
}
