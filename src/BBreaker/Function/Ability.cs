/*
 * Gives the triggering ball this component's ability and value, but only when the ball currently
 * has no ability.
 */
using UnityEngine;
using DORRATO.Generic;
using DG.Tweening;

namespace BBreaker.Function
{
    public class Ability : Function
    {
        public Ball.Ability m_ability;
        public int m_value = 1;
        public override void OnTrigger(BrickPlayBoard playBoard, Ball ball)
        {
            if (Ball.Ability.None != ball.CurAbility)
                return;

            ball.SetAbility(m_ability, m_value);
        }
    }
}
