using UnityEngine;

/// <summary>
/// Turns on the particle objects of one season and turns off those of the others.
/// </summary>
public class ParticlesSeasonSet : MonoBehaviour
{
    [SerializeField] private GameObject[] _springParticles;
    [SerializeField] private GameObject[] _summerParticles;
    [SerializeField] private GameObject[] _autumnParticles;
    [SerializeField] private GameObject[] _winterParticles;

    public void SetSpring()
    {
        SetSeason(_springParticles);
    }

    public void SetSummer()
    {
        SetSeason(_summerParticles);
    }

    public void SetAutumn()
    {
        SetSeason(_autumnParticles);
    }

    public void SetWinter()
    {
        SetSeason(_winterParticles);
    }

    private void SetSeason(GameObject[] active)
    {
        // An object listed under two seasons ends with the state given by the later array, in
        // spring-to-winter order, so it can end off while its own season is set. A null array or a
        // null element throws.
        foreach (GameObject[] set in new[] { _springParticles, _summerParticles, _autumnParticles, _winterParticles })
        {
            foreach (GameObject particles in set)
            {
                particles.SetActive(set == active);
            }
        }
    }
}
