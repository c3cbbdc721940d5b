/*
 * Plays random star particles over and over. Each round restarts between MinStarsAtOnce and
 * MaxStarsAtOnce distinct systems from Particles, then schedules itself again after a random delay
 * from MinDelay to MaxDelay seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogoParticlesRandomizer : MonoBehaviour
{
    public float MinDelay = 5;
    public float MaxDelay = 10;
    public int MinStarsAtOnce = 1;
    public int MaxStarsAtOnce = 1;

    public List<ParticleSystem> Particles;

    void Start()
    {
        PlayNextParticle();
    }

    void PlayNextParticle()
    {
        List<int> allIndexes = new List<int>();
        for(int i=0;i<Particles.Count;i++)
        {
            allIndexes.Add(i);
        }

        // Integer Random.Range excludes its upper bound, so the +1 makes MaxStarsAtOnce inclusive.
        // The count must not exceed Particles.Count, since each pick removes one index.
        int starsCount = Random.Range(MinStarsAtOnce,MaxStarsAtOnce+1);
        for(int i=0;i<starsCount;i++)
        {
            int index = Random.Range(0,allIndexes.Count);
            int particleIndex = allIndexes[index];
            allIndexes.RemoveAt(index);

            // Stopping before Play restarts a system that is still emitting.
            Particles[particleIndex].Stop();
            Particles[particleIndex].Play();
        }

        float delay = Random.Range(MinDelay,MaxDelay);

        Invoke("PlayNextParticle",delay);
    }
}
