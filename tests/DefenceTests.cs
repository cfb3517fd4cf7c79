// Defence and damage: weapons, missiles, health and the pools, in the example's level scene.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DefenceTests
{
    /// <summary>
    /// Builds the named weapon through a Node and waits 12 seconds of game time so that it is
    /// finished and has taken power before the target arrives.
    /// </summary>
    private static WeaponControl PoweredWeapon(string build, string name)
    {
        Play.Start(2);
        Play.BuildBesideNode(build);
        Play.Do("wait 12");
        return Play.Find<WeaponControl>(name);
    }

    private static HealthControl Spawn(string tag, float x, float y)
    {
        // The object comes from the tagged pool, and its HealthControl is returned for the health
        // checks.
        return Persist.Instance.objectPooler.SpawnFromPool(tag, new Vector3(x, y, -1), Quaternion.identity).GetComponent<HealthControl>();
    }

    [Fact]
    public void APoweredLaserKillsAScoutWhichCountsAndGoesBackToItsPool()
    {
        WeaponControl laser = PoweredWeapon("StartBuildLaser", "Laser1");
        HealthControl scout = Spawn("Enemy Scout", 8, 2);
        // Pooled objects sit under an object named "Pool" plus the tag, the same name Play.Pooled
        // looks up.
        Assert.Equal("PoolEnemy Scout", scout.transform.parent.name);
        // Steps single frames until the beam shows, up to 200, so the check doesn't hang on the
        // exact frame of the first shot.
        for (int i = 0; i < 200 && !laser.LaserLR.enabled; i++) Engine.Frame();
        Assert.Equal(scout.transform, laser.CurrentTarget);
        Assert.Equal(10, scout.CurHealth);
        Play.Do("wait 0.4");
        // One shot takes 5 off the scout's 10, and the beam is off again by then.
        Assert.Equal(5, scout.CurHealth);
        Assert.False(laser.LaserLR.enabled);
        for (int i = 0; i < 100 && !laser.LaserLR.enabled; i++) Engine.Frame();
        Assert.True(laser.LaserLR.enabled);
        Assert.True(scout.GetComponentInChildren<Canvas>().enabled);
        // After a hit the scout's health canvas shows, and the bar fills 5 of 10, which is 0.5.
        Assert.Equal(0.5f, scout.transform.Find("HealthCanvas").Find("HealthBar").GetComponent<Image>().fillAmount);

        Play.Do("wait 2");
        // The second shot takes the last 5, so the scout is turned off and goes back to its pool,
        // with one kill and a score of 10 counted.
        Assert.False(scout.gameObject.activeSelf);
        Assert.Equal(1, Persist.Instance.GetKills("Enemy Scout"));
        Assert.Equal(1, Persist.Instance.TotalEnemyShipKills);
        Assert.Equal(10, Persist.Instance.score);
        Assert.Contains("laser", Engine.Sounds);
        Assert.Contains("explosion", Engine.Sounds);

        // The next target is checked against its own collider, so the first shot waits no extra
        // cooldown.
        HealthControl next = Spawn("Enemy Scout", 8, 2);
        for (int i = 0; i < 60 && !laser.LaserLR.enabled; i++) Engine.Frame();
        Assert.True(laser.LaserLR.enabled);
        Assert.Equal(next.transform, laser.CurrentTarget);
    }

    [Fact]
    public void ADelayedDespawnLeavesThePooledObjectsNextUseAlone()
    {
        Play.Start(2);
        ObjectPooler pooler = Persist.Instance.objectPooler;
        GameObject first = pooler.SpawnFromPool("Explosion", Vector3.zero, Quaternion.identity);
        // The first explosion is due to be turned off one second from now.
        pooler.Despawn(first, 1f);
        Play.Do("wait 0.5");
        // At 0.5 seconds twenty more explosions each get a one-second delay, and the checks below
        // rely on one of them reusing first.
        for (int i = 0; i < 20; i++) pooler.Despawn(pooler.SpawnFromPool("Explosion", Vector3.zero, Quaternion.identity), 1f);
        Play.Do("wait 0.6");
        // At 1.1 seconds first's own delay has passed, yet it must still be active, because its
        // reuse at 0.5 gave it a new delay ending at 1.5.
        Assert.True(first.activeSelf);
        Play.Do("wait 0.5");
        // By 1.6 seconds that newer delay has run out.
        Assert.False(first.activeSelf);
    }

    [Fact]
    public void AMissileFliesToItsTargetAndHitsIt()
    {
        PoweredWeapon("StartBuildMissilePlatform", "Missile Platform1");
        HealthControl scout = Spawn("Enemy Scout", 9, 3);
        // The missile pool's first child is the missile expected to fly.
        GameObject missile = GameObject.Find("PoolMissile").transform.GetChild(0).gameObject;
        for (int i = 0; i < 200 && !missile.activeSelf; i++) Engine.Frame();
        Assert.Equal(scout.transform, missile.GetComponent<Projectile>().CurTarget);
        Engine.Frame();
        // One frame after launch the missile has turned away from straight up toward the scout at
        // 9,3, while its health canvas stays upright.
        Assert.True(Vector3.Distance(missile.transform.up, Vector3.up) > 0.1f);
        Assert.True(Vector3.Distance(missile.transform.Find("HealthCanvas").up, Vector3.up) < 0.001f);
        for (int i = 0; i < 200 && missile.activeSelf; i++) Engine.Frame();
        // Health down from 10 to 2 is one missile hit of 8, landing within 0.8 of the scout.
        Assert.Equal(2, scout.CurHealth);
        Assert.True(Vector3.Distance(missile.transform.position, scout.transform.position) < 0.8f);
    }

    [Fact]
    public void AWeaponWithoutEnergyHoldsFireAndALostNodeLeavesTheGame()
    {
        WeaponControl laser = PoweredWeapon("StartBuildLaser", "Laser1");
        // No load rate and no power keep the laser from firing, and health 1 leaves it one hit
        // from destruction.
        Play.Do("set Laser1 LoadRate 0", "set Laser1 Power 0", "set Laser1 CurHealth 1");
        HealthControl scout = Spawn("Enemy Scout", 8, 2);
        Play.Do("wait 3");
        Assert.Equal(10, scout.CurHealth);
        Assert.False(laser.LaserLR.enabled);
        // Unity's overloaded == reports a destroyed object as null; GameNodes must not keep that
        // dead entry, and the loss counts as a Laser kill.
        Assert.True(laser == null);
        Assert.DoesNotContain(null, Persist.Instance.GameNodes);
        Assert.Equal(1, Persist.Instance.GetKills("Laser"));
    }
}
