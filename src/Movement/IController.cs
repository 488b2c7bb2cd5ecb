/*
 * Input a controller exposes: move, look and pressure axes plus attack, pull, interact, jump and
 * cursor actions.
 */
using UnityEngine;

namespace SpaceWash.Movement
{
    public interface IController
    {
        Vector2 MoveInput { get; set; }
        Vector2 LookInput { get; set; }
        Vector2 PressureInput { get; set; }

        void SetAttack(bool isAttacking);
        void SetPull(bool isPulling);
        void Interact();
        void Jump();
        void ToggleCursorVisibility();
        void SetCursorState(bool visible);
    }
}
