/*
 * Leaves a GameObject that survives scene loads, carrying the section and offset the book opens at
 * and the ones it should move to. Every overload funnels into the four-argument Create. Levels at
 * index 6 and above use offset 1, and ShowComicsAndTransition opens on offset 1 of a tier's
 * section and targets offset 0 of the next tier's.
 */
using UnityEngine;

class BookStartPosition : MonoBehaviour {
  public int targetOffset;
  public int currentOffset;
  public EBookSection targetSection = EBookSection.MainMenu;
  public EBookSection currentSection = EBookSection.MainMenu;

  public static void Create(EBookSection currentSection, int currentOffset, 
    EBookSection targetSection, int targetOffset) 
  {
    var go = new GameObject(typeof(BookStartPosition).Name);
    var startPosition = go.AddComponent<BookStartPosition>();

    startPosition.targetSection = targetSection;
    startPosition.targetOffset = targetOffset;

    startPosition.currentSection = currentSection;
    startPosition.currentOffset = currentOffset;

    DontDestroyOnLoad(go);
  }

  public static void Create(EBookSection section, int offset)
  {
    Create(section, offset, section, offset);
  }

  internal static void Create(DataScript.LevelInfo levelInfo) 
  {
    var section = BookSectionManager.SectionForTier(levelInfo.tierIndex);
    var offset = 0;
    if (levelInfo.levelIndex >= 6) {
      offset = 1;
    }
    Create(section, offset);
  }

  public static void ShowComicsAndTransition(int tierIndex)
  {
    var currentSection = BookSectionManager.SectionForTier(tierIndex);
    var nextSection = BookSectionManager.SectionForTier(tierIndex + 1);
    Create(currentSection, 1, nextSection, 0);
  }

  public static void OpenBookOnCurrentLevelSpread(DataScript.LevelInfo curScene) {
    BookStartPosition.Create(curScene);
  }
}
