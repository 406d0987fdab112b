/*
 * Groups the four energy formulas on one component so each is edited in the inspector.
 */
using UnityEngine;

public class EnergyTypes : MonoBehaviour
{
    public EnergyFormula Energy; 
    public RelativisticEnergyFormula RelativisticEnergy;
    public KineticEnergyFormula KineticEnergy;
    public PotentialEnergyFormula PotentialEnergy;
}
