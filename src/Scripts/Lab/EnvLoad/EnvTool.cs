/*
 * Holds one inspector flag that UtilityLoadEnvScene reads before switching to the environment
 * setup.
 */
using Welradex;
using LorroRa.Scripts.Utilities;
using UnityEngine;

namespace LorroRa.Scripts.Lab.EnvLoad
{ 
    public class EnvTool : MonoBehaviour, IAPSTool
    {
        [SerializeField] private bool useEnvironment;
        
        public bool UseEnvironment => useEnvironment;
    }
}
