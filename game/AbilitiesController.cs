using UnityEngine;

/// <summary>
/// The egg's abilities during a level. One ability is selected between shots in the abilities panel
/// and spent from Persistence when it is used:
/// Jump, Stop and Thrust by a tap while the egg rolls; Float when the armed egg dips into water (the
/// ball reports it); Iron when the iron egg breaks a wall; Magnet as soon as it is chosen, and its
/// feather magnet then stays on for the rest of the level, one level stronger with each use.
/// The tutorials' infinite ability is used without being spent; nothing is spent while the game
/// demonstrates (tutorial reels, autocompletion).
/// </summary>
internal class AbilitiesController
{
    public enum EMaterial
    {
        Normal,
        Float,
        Iron,
    }

    /// <summary>
    /// The strongest feather magnet level, the last entry of FeatherMagnet's radius table.
    /// </summary>
    private const int MAX_MAGNET_LEVEL = 5;

    private readonly CharacterAbilityEffects effects;
    private readonly BallBehavior ball;
    private readonly FeatherMagnet featherMagnet;

    /// <summary>
    /// The ability chosen for the next or current shot; None once it has been used.
    /// </summary>
    internal EAbility selected { get; private set; }

    /// <summary>
    /// The ability used on the current shot, kept so it can be selected again after a death; cleared
    /// when the egg comes to rest.
    /// </summary>
    private EAbility usedThisShot;

    /// <summary>
    /// Set by the ability tutorials: this ability can always be chosen and is never spent.
    /// </summary>
    public EAbility InfiniteAbility { get; set; }

    public int MagnetLevel { get; private set; }

    public bool IsFloat
    {
        get { return ball.IsFloating; }
    }

    public AbilitiesController(CharacterAbilityEffects effects, BallBehavior ball)
    {
        this.effects = effects;
        this.ball = ball;
        featherMagnet = ball.GetComponentInChildren<FeatherMagnet>();
        selected = EAbility.None;
        usedThisShot = EAbility.None;
        InfiniteAbility = EAbility.None;
    }

    private static AbilitiesPanel Panel
    {
        get { return GameScript.Instance.Gui.AbilitiesPanel; }
    }

    /// <summary>
    /// An ability can be chosen while it has uses left, or when it is the tutorial's infinite one.
    /// </summary>
    public static bool CanChoose(EAbility ability)
    {
        if (GameScript.Instance.abilitiesController.InfiniteAbility == ability)
        {
            return true;
        }
        return Persistence.GetAbilityUsesLeft(ability) > 0;
    }

    /// <summary>
    /// Arms the egg for the chosen ability: the iron shell for Iron, the lifebuoy for Float. Magnet
    /// is used at once.
    /// </summary>
    public void SelectAbility(EAbility ability)
    {
        selected = ability;
        if (ability == EAbility.Magnet)
        {
            AbilityEffect(EAbility.Magnet);
            UseAndSpend(EAbility.Magnet);
        }
        ApplySelectionToBall();
        Panel.SetSelectedAbilityButton(selected);
    }

    /// <summary>
    /// Selects again after a death what was selected or used on the failed shot, if it can still be
    /// chosen.
    /// </summary>
    public void ReselectAbility()
    {
        EAbility ability = selected != EAbility.None ? selected : usedThisShot;
        usedThisShot = EAbility.None;
        SelectAbility(CanChoose(ability) ? ability : EAbility.None);
    }

    /// <summary>
    /// Drops the selection when its ability can no longer be chosen, for example when the tutorial's
    /// infinite ability has no uses of its own.
    /// </summary>
    public void AbilityCheckAvailability(bool updatePanel)
    {
        if (selected == EAbility.None || CanChoose(selected))
        {
            return;
        }
        selected = EAbility.None;
        ApplySelectionToBall();
        if (updatePanel)
        {
            Panel.SetSelectedAbilityButton(selected);
        }
    }

    /// <summary>
    /// A tap while the egg rolls uses the selected Jump, Stop or Thrust.
    /// </summary>
    public void FingerPressedWhileRolling()
    {
        switch (selected)
        {
            case EAbility.Jump:
            case EAbility.Stop:
            case EAbility.Thrust:
                EAbility ability = selected;
                AbilityEffect(ability);
                UseAndSpend(ability);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Spends one use (unless infinite or demonstrating) and reports the use; the selection of this
    /// ability is used up.
    /// </summary>
    public void UseAndSpend(EAbility ability)
    {
        GameScript game = GameScript.Instance;
        Vector3 pos = ball.transform.position;
        Vector3 speed = ball.rigidbody.velocity;

        if (!game.IsDemonstrating())
        {
            if (InfiniteAbility != ability)
            {
                Persistence.SpendAbility(ability);
            }
            BallHitReplayGenerator.AbilityUsed(pos, speed, ability);
            DataScript.LevelInfo info = game.ActiveLevelInfo;
            Statistics.Analytics.UseAbility((int)ability, game.TimePlayed, pos, speed, info.tierIndex, info.levelIndex);
        }

        if (selected == ability)
        {
            selected = EAbility.None;
        }
        // The magnet stays on after a death, so only the shot's own abilities are selected again.
        if (ability != EAbility.Magnet)
        {
            usedThisShot = ability;
        }

        Tutorial.Helper.UseAbility(ability);
        Panel.ShowAbilityUseEffects(ability);
        Panel.Refresh();
    }

    /// <summary>
    /// Picked-up uses; the first uses of a locked ability unlock it with the panel's unlock effect.
    /// </summary>
    public void AbilityPickedUp(EAbility ability, int count)
    {
        bool wasLocked = Persistence.AbilityIsLocked(ability);
        Persistence.AddAbility(ability, count);
        Tutorial.Helper.AbilityPickedUp(ability);
        if (wasLocked)
        {
            Panel.PlayAbilityUnlockEffect(ability);
        }
        else
        {
            Panel.Refresh();
        }
    }

    /// <summary>
    /// Pickups that act at once: nothing is selected or spent; a jump goes along the pickup's
    /// direction.
    /// </summary>
    public void ActivateInstantAbility(EAbility ability, Vector3 direction)
    {
        AbilityEffect(ability, direction);
    }

    /// <summary>
    /// The ability's action on the egg alone, as replays show it.
    /// </summary>
    public void AbilityEffect(EAbility ability)
    {
        AbilityEffect(ability, Vector3.up);
    }

    private void AbilityEffect(EAbility ability, Vector3 jumpDirection)
    {
        Rigidbody body = ball.rigidbody;
        switch (ability)
        {
            case EAbility.Jump:
                body.AddForce(jumpDirection.normalized * effects.JumpSpeed, ForceMode.VelocityChange);
                break;
            case EAbility.Stop:
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
                break;
            case EAbility.Thrust:
                Vector3 direction = body.velocity;
                direction.y = 0;
                body.AddForce(direction.normalized * effects.ThrustSpeed, ForceMode.VelocityChange);
                break;
            case EAbility.Float:
                ball.ActivateFloatingAbility();
                break;
            case EAbility.Iron:
                ball.character.ShowIronEgg(true);
                ApplyAbilityMaterial(EMaterial.Iron);
                break;
            case EAbility.Magnet:
                ActivateMagnet(Mathf.Min(MagnetLevel + 1, MAX_MAGNET_LEVEL));
                break;
            default:
                return;
        }
        effects.PlayEffect(ability);
    }

    /// <summary>
    /// The iron egg is used up by the first wall it breaks on a shot.
    /// </summary>
    public void OnBreakWall()
    {
        Tutorial.FireEvent(TutorialEvent.AnyWallsAreBroken);
        if (selected == EAbility.Iron && ball.IsIron)
        {
            UseAndSpend(EAbility.Iron);
        }
    }

    /// <summary>
    /// A hard knock on something solid bursts the lifebuoy.
    /// </summary>
    public void OnCollisionWhileFloating(float relativeSpeed)
    {
        if (relativeSpeed > effects.FloatBreakSpeed)
        {
            StopFloating();
        }
    }

    public void StopFloating()
    {
        ball.StopFloating();
        ApplyAbilityMaterial(ball.IsIron ? EMaterial.Iron : EMaterial.Normal);
    }

    /// <summary>
    /// An egg that comes to rest on land loses its lifebuoy.
    /// </summary>
    public void BallStopped()
    {
        usedThisShot = EAbility.None;
        if (ball.isFloatingNow && !ball.IsInWater)
        {
            StopFloating();
        }
    }

    /// <summary>
    /// A new shot: the iron shell of a used Iron comes off, and the egg is armed for what is
    /// selected.
    /// </summary>
    public void OnReadyForShot()
    {
        ApplySelectionToBall();
    }

    private void ApplySelectionToBall()
    {
        bool iron = selected == EAbility.Iron;
        if (ball.IsIron != iron)
        {
            ball.character.ShowIronEgg(iron);
        }

        if (selected == EAbility.Float)
        {
            if (!ball.IsFloating)
            {
                ball.ActivateFloatingAbility();
            }
        }
        else if (ball.IsFloating && !ball.isFloatingNow)
        {
            // Armed but not yet in water: the lifebuoy is put away.
            ball.StopFloating();
        }

        ApplyAbilityMaterial(iron ? EMaterial.Iron : (ball.isFloatingNow ? EMaterial.Float : EMaterial.Normal));
    }

    public void ApplyAbilityMaterial(EMaterial material)
    {
        ball.ApplyPhysicsParameters(effects.GetMaterial(material), effects.GetMass(material));
    }

    /// <summary>
    /// Sets the feather magnet around the egg; level 0 turns it off. The level is also recorded for
    /// the next shot's replay.
    /// </summary>
    public void ActivateMagnet(int level)
    {
        MagnetLevel = level;
        if (featherMagnet != null)
        {
            featherMagnet.SetLevel(level);
        }
        ball.character.Magnet(level > 0);
        BallHitReplayGenerator.SetMagnetLevel(level);
        Panel.SetMagnetState(level);
    }

    public void ClearMagnet()
    {
        ActivateMagnet(0);
    }

    /// <summary>
    /// Written after the ball's own state, in the same stream (tutorial reels put both back).
    /// </summary>
    public void SaveState(ResetableObjectState s)
    {
        s.SaveInt((int)selected);
        s.SaveInt(MagnetLevel);
    }

    public void LoadState(ResetableObjectState s)
    {
        selected = (EAbility)s.LoadInt();
        ActivateMagnet(s.LoadInt());
        ApplySelectionToBall();
    }

    #region Tutorial reels: the panel shown as a player would use it

    public void ShowAbilitiesPanel()
    {
        Panel.Show(true);
    }

    public void OpenAbilitiesPanel()
    {
        Panel.Open(true);
    }

    public void SelectInAbilityPanel(EAbility ability)
    {
        SelectAbility(ability);
        Panel.Open(false);
    }

    #endregion
}
