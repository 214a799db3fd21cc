/*
 * Declares a flight-pedal controller template exposing three axes: both pedals and slide.
 */
namespace Rewired {
    public interface IFlightPedalsTemplate : IControllerTemplate {
        IControllerTemplateAxis leftPedal { get; }
        IControllerTemplateAxis rightPedal { get; }
        IControllerTemplateAxis slide { get; }
    }
}
