// Stand-in for AssetKits.ParticleImage (not its code): the UI particle component; src/ only holds references to it.
using UnityEngine;

namespace AssetKits.ParticleImage
{
    public class ParticleImage : MonoBehaviour
    {
    }
}
