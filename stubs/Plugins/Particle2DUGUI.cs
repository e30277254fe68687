// Stand-in for the UI particle plugin: a particle effect on a canvas; it only records playing.
using UnityEngine;

public class Particle2DUGUI : MonoBehaviour
{
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
    }
}
