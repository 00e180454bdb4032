/// <summary>
/// Le module de simulation sous le nom que demandent les fiches départementales (DptFicheRando) ; activé sous ce nom,
/// il est aussi celui que trouvent GetModule&lt;SimulationModule&gt; (LandmarkModule, CamRotatorModule).
/// </summary>
public class SimulationModuleV2 : SimulationModule
{
}
