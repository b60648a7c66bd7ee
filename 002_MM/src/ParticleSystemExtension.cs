using UnityEngine;

public static class ParticleSystemExtension
{
    /// <summary>
    /// Scratch copies shared by all calls; each method reloads them before use.
    /// </summary>
    private static ParticleSystem.EmissionModule emission;
    private static ParticleSystem.MinMaxCurve rate;

    public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
    {
        // A struct returned by a property can't have members set directly, so it is stored first.
        emission = particleSystem.emission;
        emission.enabled = enabled;
    }

    /// <summary>
    /// Get the ParticleSystem's emission rate.
    /// Returns the rate.
    /// </summary>
    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        // Reads only the curve's maximum.
        return particleSystem.emission.rate.constantMax;
    }

    /// <summary>
    /// Set the ParticleSystem's emission rate.
    /// (Changes whatever the rate currently is, to the specified value (emissionRate))
    /// </summary>
    public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
    {
        // Grab emission module
        emission = particleSystem.emission;

        // Copy its MinMaxCurve (basically a ranged number)
        rate = emission.rate;

        // Set the MAX of that range to the specified value
        rate.constantMax = emissionRate;

        // Set the emission module's rate to this ranged number,
        // which happens to have only its MAX changed.
        emission.rate = rate;
    }
}
