/*
 * Checks how AttackControl queues attacks after a reset host. An attack of a type that is still
 * waiting is refused, and a later attack is pushed back behind the last queued one. Three turn
 * updates then count the first attack down until it goes, and the cleanup leaves only the second.
 */
using UnityEngine;
using Xunit;

public class AttackRuleTests
{
    static AttackControl NewControl()
    {
        Host.Reset();
        var control = new GameObject("Attack").AddComponent<AttackControl>();
        control.Initialize();
        return control;
    }

    [Fact]
    public void QueuedAttacksWaitTwoTurnsAfterTheLastAndGoWhenTheirDelayRunsOut()
    {
        AttackControl control = NewControl();
        control.CreateAttack(3, AttackAction.TYPE.ATTACK_BLOCK_ONE);
        control.CreateAttack(1, AttackAction.TYPE.PUSH_UP_ONE);
        control.CreateAttack(1, AttackAction.TYPE.ATTACK_BLOCK_ONE); // same type still waiting: refused
        Assert.Equal(2, control.AttackInfoList.Count);
        // The push-up asked for a delay of 1 but is queued two turns after the first attack's 3,
        // so its delay is 5.
        Assert.Equal(5, control.AttackInfoList[1].AttackDelay);

        // After two turns the stone attack has one turn left, so the next turn is flagged as a
        // block drop.
        for (int turn = 0; turn < 2; turn++) control.UpdateAttack();
        Assert.True(control.NextTurnAttackBlockDrop());
        control.UpdateAttack();
        Assert.True(control.AttackInfoList[0].AttackGo);
        control.CleanUpAttackList();
        Assert.Single(control.AttackInfoList);
        Assert.Equal(AttackAction.TYPE.PUSH_UP_ONE, control.AttackInfoList[0].Type);
    }
}
