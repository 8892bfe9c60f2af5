/*
 * Gives services a MonoBehaviour base with empty Init, Deinit, ReInit and ReDeinit hooks to
 * override.
 */
using UnityEngine;

namespace HardwareInterface
{
    public class ServiceBase : MonoBehaviour
    {
        public virtual void Init()
        {

        }
        public virtual void Deinit()
        {

        }
        public virtual void ReInit()
        {

        }
        public virtual void ReDeinit()
        {

        }

    }
}
