/*
 * Displays a monster's attack, Defp and Defm values, hp, elite and boss markers, buffs and a range
 * marker, redrawn every frame. With no monster assigned, every element is hidden.
 */
using UnityEngine;
using UnityEngine.UI;


public class EnemyValueUI : MonoBehaviour
{
    public GameObject goAtk;
    public GameObject goDefp;
    public GameObject goDefm;
    public GameObject goHp;
    public GameObject goImageElite;
    public GameObject goImageBoss;
    public Monster monster;

    public GameObject goAtkImage;
    public Sprite spriteAtkp;
    public Sprite spriteAtkm;
    public GameObject goDefpImage;
    public GameObject goDefmImage;
    public GameObject goBuffContainer;
    public GameObject goRange;
    public Color colorP;
    public Color colorM;

    private void Start()
    {
        this.Update();
    }
    /// <summary>
    /// Every element is hidden first and then turned back on from the current monster, so clearing
    /// monster hides the whole panel on the next frame.
    /// </summary>
    private void Update()
    {
        goAtk.SetActive(false);
        goDefp.SetActive(false);
        goDefm.SetActive(false);
        goHp.SetActive(false);
        goAtkImage.SetActive(false);
        goDefpImage.SetActive(false);
        goDefmImage.SetActive(false);
        goImageElite.SetActive(false);
        goImageBoss.SetActive(false);
        goRange.SetActive(false);
        if(!(monster == null))
        {
            goAtk.SetActive(true);
            // Each defence line and its icon appear only when that value is above zero.
            goDefp.SetActive(monster.GetDefp() > 0);
            goDefpImage.SetActive(monster.GetDefp() > 0);
            goDefm.SetActive(monster.GetDefm() > 0);
            goDefmImage.SetActive(monster.GetDefm() > 0);
            goHp.SetActive(true);
            // Only the larger attack is shown. Its colour and icon take the atkm side only when
            // atkm is strictly greater, so a tie shows as atkp; for example, atkp 12 and atkm 12
            // show 12 in colorP with spriteAtkp.
            goAtk.GetComponent<Text>().color = monster.GetAtkm() > monster.GetAtkp() ? colorM : colorP;
            goAtk.GetComponent<Text>().text = System.Math.Max(monster.GetAtkm(), monster.GetAtkp()).ToString();
            goAtkImage.SetActive(true);
            goAtkImage.GetComponent<Image>().sprite = monster.GetAtkm() > monster.GetAtkp() ? spriteAtkm : spriteAtkp;

            goDefp.GetComponent<Text>().text = monster.GetDefp().ToString();
            goDefm.GetComponent<Text>().text = monster.GetDefm().ToString();
            goHp.GetComponent<Text>().text = monster.hp.ToString();
            goImageElite.SetActive(monster.isElite);
            goImageBoss.SetActive(monster.isBoss);

            // The BuffContainer's bo is set to this monster every frame.
            goBuffContainer.GetComponent<BuffContainer>().bo = monster;
            // The range marker appears only when the monster data's majorType is
            // MajorHelper.MajorType.range.
            goRange.SetActive(monster.GetMonsterData().majorType == MajorHelper.MajorType.range);

        }
    }
}
