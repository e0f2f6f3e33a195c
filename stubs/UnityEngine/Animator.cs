// Stand-in for Unity's UnityEngine.Animator and animation assets (Unity is not here): the animator records its
// parameters and the state last played; it has no clips, so nothing moves and no animation events fire.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode
    {
        AlwaysAnimate
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }

        public float frameRate { get; set; } = 60f;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
    }

    /// <summary>The state an animator layer is in: the state last played.</summary>
    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; set; }

        public bool IsName(string name)
        {
            return Animator.StringToHash(name) == shortNameHash;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        private int stateHash;

        public float speed { get; set; } = 1f;

        public AnimatorCullingMode cullingMode { get; set; }

        /// <summary>CRC-32 (IEEE, reflected) of the name's UTF-8 bytes, as a signed int, as Unity documents it.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
            }
            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value)
        {
            parameters[StringToHash(name)] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(StringToHash(name), out object v) && (bool)v;
        }

        public void SetFloat(string name, float value)
        {
            parameters[StringToHash(name)] = value;
        }

        public float GetFloat(string name)
        {
            return parameters.TryGetValue(StringToHash(name), out object v) ? (float)v : 0f;
        }

        public void SetInteger(string name, int value)
        {
            parameters[StringToHash(name)] = value;
        }

        /// <summary>Recorded as a bool that stays set until reset, since no transition consumes it.</summary>
        public void SetTrigger(string name)
        {
            parameters[StringToHash(name)] = true;
        }

        public void ResetTrigger(string name)
        {
            parameters[StringToHash(name)] = false;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            stateHash = stateNameHash;
        }

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration)
        {
            Play(stateName);
        }

        public void CrossFadeInFixedTime(int stateNameHash, float fixedTransitionDuration)
        {
            Play(stateNameHash);
        }

        /// <summary>Nothing to advance: there are no clips.</summary>
        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { shortNameHash = stateHash };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
    }
}
