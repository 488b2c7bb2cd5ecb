using SpaceWash.Environment;
using SpaceWash.Movement;
using SpaceWash.Weapon;
using UnityEngine;

namespace SpaceWash
{
    public class Bootstrap : MonoBehaviour
    {
        [SerializeField] private SoundManager soundManager;

        [SerializeField] private PlayerController player;
        [SerializeField] private InputProvider inputProvider;
        
        [SerializeField] private WaterJet waterJet;
        [SerializeField] private HoseController hoseController;
        [SerializeField] private WaterColumn waterColumn;

        private void Awake()
        {
            // Инициализация звукового менеджера в первую очередь, чтобы jet мог играть звуки при старте.
            soundManager.Init();
            
            waterColumn.Init();
            
            // The jet gets its water source before the player is wired to it, so firing never
            // starts with a null source.
            waterJet.Init(waterColumn);

            player.Init(waterJet, hoseController);
            inputProvider.Init(player);
            // Passing true frees and shows the cursor, so the game starts with it free.
            player.SetCursorState(true);
        }
    }
}
