/*
 * Plays an enemy's element change: SetEnemyAttackParam stores the enemy guid, new element and
 * image id, and SetEnemyAttackStart, which needs those values, drives the change through the enemy
 * sprite's dynamic material. A tween from 0 to 1 blends the current texture toward a sub texture
 * while the blink flag is set; when it finishes, a field event clears the blink and applies the
 * new element to the display.
 */
using UnityEngine;
using Gallerex.Sdk.Manager;
using Gallerex.Sdk.Util;

public class EnemyAttackElementChange : EnemyAttack {
    int enemyGUID;
    ELEMENT changeElement;
    int imageID;

    Material myMaterial;
    public EnemyAttackElementChange()
    {
        Shader shader = Shader.Find("Custom/enemy_element_change");
        myMaterial = new Material(shader);
    }
    ~EnemyAttackElementChange(){}

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        enemyGUID = enmy_guid;
        changeElement = elem;
        // param is used as the id of the texture the enemy switches to; zero keeps its current
        // texture.
        imageID = param;
    }

    public override void SetEnemyAttackStart()
    {
        EnemyObject enemy = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemy(enemyGUID);
        Texture mt = null;
        ELEMENT oldElement = enemy.Element;

        enemy.ImageID = imageID;

        enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetColor("_Color", ElementUtil.GetEnemyElementColor(changeElement));
        enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_MainTex", enemy.enemy_disp.Texture.mainTexture);

        // A nonzero id loads the texture named chB_ plus the id, and the load callback sets it as
        // the sub texture and keeps it in mt for the finish handler. With zero the current texture
        // doubles as the sub texture, so only the colour changes.
        if (imageID != 0)
        {
            //メインのチェンジ用テクスチャ読み込み.
            UnitySingleton<GameResourceManager>.Instance.LoadTexture("chB_" + imageID, () =>
                {
                    mt = UnitySingleton<GameResourceManager>.Instance.Texture("chB_" + imageID);
                    enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_SubTex", mt);
                });
        }
        else
        {
            enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetTexture("_SubTex", enemy.enemy_disp.Texture.mainTexture);
        }
        // SEを流す
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("element_change");

        TweenValue tween = TweenValue.Begin(enemy.enemy_disp.Texture.gameObject, 1.0f, 1.0f, 0.0f);
        tween.from = 0.0f;
        tween.to = 1.0f;
        enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Rate", 1.0f);
        enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Blink", 1.0f);
        // Each tween step writes its value, between 0 and 1, into the material's blend rate.
        tween.onUpdate.AddListener((float x) =>
        {
            enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Rate", x);
        });

        tween.onFinished.Add(new EventDelegate(delegate()
        {
            if (imageID != 0)
            {
                enemy.enemy_disp.Texture.mainTexture = mt;
            }
            SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(delegate(int n)
              {
                  enemy.enemy_disp.Texture.drawCall.dynamicMaterial.SetFloat("_Blink", 0.0f);
                  enemy.enemy_disp.SetElement(changeElement);
                  enemy.IsElementSpriteUpdate = true;
              }, 0, 20);

            enemy.enemy_disp.ShowElementChangeAnimation(oldElement, changeElement);
        }));

        // enemy.Element is switched right away, before the tween ends; the animation above uses
        // the element saved before the switch.
        enemy.enemy_disp.SetElementChangeSprite(enemy.Element, changeElement);
        enemy.IsElementSpriteUpdate = false;
        enemy.Element = changeElement;

    }

}
