/*
 * Builds the track forward along +x. Each new part comes from ObjectPool so its entry lanes fit
 * the last part's exit lanes; it is placed end to end after that part, optionally pushed further
 * and shifted up or down, then filled by LevelDecorator. Live parts are queued in creation order,
 * so UnloadOldPart always releases the oldest. SetStartPart must run before CreateNextPart, which
 * chains from LastPartCreated.
 */
using UnityEngine;
using System.Collections.Generic;
using EggRun;

public class LevelGenerator : MonoBehaviour
{
    [SerializeField]
    private LevelDecorator levelDecorator;
    /// <summary>
    /// Chance handed to RandomChance for adding a speed-dependent gap before a part.
    /// </summary>
    [SerializeField]
    private int chanceLongDistance = 30;
    /// <summary>
    /// Chance that the height shift goes up; otherwise it goes down.
    /// </summary>
    [SerializeField]
    private int chanceCreateDeltaHeight = 20;

    private static Vector3 MOVE_DIRECTION = Vector3.right;

    private Queue<LevelPart> generationParts = new Queue<LevelPart>();
    public LevelPart LastPartCreated { get; private set; }

    public void SetStartPart(LevelPart beginPart)
    {
        LastPartCreated = beginPart;

        if (generationParts == null)
            generationParts = new Queue<LevelPart>();

        generationParts.Enqueue(beginPart);
    }

    public void CreateNextPart(float moveSpeed, int densityGeneration, bool isFirstAfterStart)
    {
        LevelPart partNextGenerate = ObjectPool.Instance.GetLineInputPart(LastPartCreated);

        Vector3 position = GetNextPartPosition(partNextGenerate);

        if (!isFirstAfterStart)
        {
            // The first part after the start is placed flush; every later part may get a gap and
            // always gets a height shift, up or down.
            position = GetPositionLongDistance(position, moveSpeed, chanceLongDistance);
            position = GetPositionHeightForNewPart(position, chanceCreateDeltaHeight);
        }

        ObjectPool.Instance.UsePart(partNextGenerate, position);

        LastPartCreated = partNextGenerate;

        generationParts.Enqueue(partNextGenerate);

        // Decorated after UsePart, so barrier line-info overrides land on detectors that were just
        // reset.
        levelDecorator.GenerateBarriers(LastPartCreated, densityGeneration);
    }

    public void UnloadOldPart()
    {
        // Does nothing when the queue is empty.
        if (generationParts.Count > 0)
        {
            LevelPart partForUnload = generationParts.Dequeue();
            partForUnload.Unload();
        }
    }

    private Vector3 GetPositionLongDistance(Vector3 position, float moveSpeed, int chance = 0)
    {
        // The gap length comes from GetDistanceBetweenPart at the current speed.
        return MathUtils.RandomChance(chance)
            ? position + MiniGameConstants.EggRun.Generator.GetDistanceBetweenPart(moveSpeed) * MOVE_DIRECTION
            : position;
    }

    private Vector3 GetPositionHeightForNewPart(Vector3 position, int chance = 50)
    {
        return MathUtils.RandomChance(chance)
            ? position + MiniGameConstants.EggRun.Generator.DELTA_HEIGHT * Vector3.up
            : position - MiniGameConstants.EggRun.Generator.DELTA_HEIGHT * Vector3.up;
    }
    
    

    /// <summary>
    /// Centers are spaced by half of each length: with the last part at x = 0 and length 20, a new
    /// part of length 30 goes to x = 25, so the two meet at x = 10.
    /// </summary>
    private Vector3 GetNextPartPosition(LevelPart part)
    {
        return LastPartCreated.transform.position
               + LastPartCreated.GetLevelLenght() / 2f * MOVE_DIRECTION
               + part.GetLevelLenght() / 2f * MOVE_DIRECTION;
    }
}
