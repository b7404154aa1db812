/*
 * Switches the background images and particle systems to the palette of the current screen or
 * chapter. Each public color method picks a ColorInfo and hands it to ChangeColors, which starts
 * every image and particle fade together over changeColorDuration. LoadingPanelColor only hides
 * the particle systems.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatedBackground : MonoBehaviour
{
    public ColorInfo mainMenuColors;

    public ColorInfo instagramColors;

    public ColorInfo characterSelectColors;

    public ColorInfo friendsColors;

    public ColorInfo achievementsColors;

    public List<ChapterColorInfo> chaptersColorsInfo;

    public AnimatedImageUI[] backgroundImages;

    public AnimateParticles[] particleSystems;

    public float changeColorDuration = 0.5f;

    public void MainMenuColor()
    {
        this.ChangeColors(this.mainMenuColors);
    }

    public void InstagramColor()
    {
        this.ChangeColors(this.instagramColors);
    }

    public void ChapterColor(ChapterID id)
    {
        // chaptersColorsInfo must hold an entry for the id; Find takes the first whose chapterID
        // matches.
        this.ChangeColors(this.chaptersColorsInfo.Find((ChapterColorInfo i) => i.chapterID == id).colorInfo);
    }

    public void CharacterSelectColor()
    {
        this.ChangeColors(this.characterSelectColors);
    }

    public void FriendsColor()
    {
        this.ChangeColors(this.friendsColors);
    }

    public void AchievementsColor()
    {
        this.ChangeColors(this.achievementsColors);
    }

    /// <summary>
    /// Background images keep whatever colors they currently have.
    /// </summary>
    public void LoadingPanelColor()
    {
        for (int i = 0; i < this.particleSystems.Length; i++)
        {
            this.particleSystems[i].gameObject.SetActive(false);
        }
    }

    private void ChangeColors(ColorInfo colorInfo)
    {
        for (int i = 0; i < this.backgroundImages.Length; i++)
        {
            // Each image takes two consecutive palette entries: image i uses colors[2i] and
            // colors[2i+1], so image 1 gets entries 2 and 3, and colors needs at least twice as
            // many entries as there are images.
            this.backgroundImages[i].ChangeColor(colorInfo.colors[i * 2], colorInfo.colors[i * 2 + 1], this.changeColorDuration);
        }
        if (this.particleSystems == null || this.particleSystems.Length == 0)
        {
            return;
        }
        for (int j = 0; j < this.particleSystems.Length; j++)
        {
            // Particle system j uses palette entry j, the same entries the first images draw from.
            this.particleSystems[j].ChangeParticlesColor(colorInfo.colors[j]);
        }
    }
}
