/*
 * Gives a sprite for each role from sprites assigned in the Inspector, through a scene-scoped
 * singleton. RoleType.Unknown maps to the card back, and any other value without a case throws.
 */
using System;
using Bang.GameLogic.Roles;
using UnityEngine;

namespace Bang.Client.SpriteManagers
{
    internal class RoleSpriteManager : MonoBehaviour
    {
        public static RoleSpriteManager? Singleton { get; private set; }
        
        [SerializeField] private Sprite bandit;
        [SerializeField] private Sprite renegade;
        [SerializeField] private Sprite sheriff;
        [SerializeField] private Sprite vice;
        [SerializeField] private Sprite backside;
        
        
        
        public Sprite GetSprite(RoleType role)
        {
            // RoleType.Outlaw returns the bandit sprite and RoleType.Deputy the vice sprite, as
            // paired here by hand.
            return role switch
            {
                RoleType.Outlaw => bandit,
                RoleType.Renegade => renegade,
                RoleType.Sheriff => sheriff,
                RoleType.Deputy => vice,
                RoleType.Unknown => backside,
                _ => throw new ArgumentException($"Given RoleType is not supported: {role}")
            };
        }


        private void Awake()
        {
            if (Singleton != null && Singleton != this)
            {
                Destroy(this);
                return;
            }

            Singleton = this;
        }

        private void OnDestroy()
        {
            if (Singleton == this)
            {
                Singleton = null;
            }
        }

    }
}
