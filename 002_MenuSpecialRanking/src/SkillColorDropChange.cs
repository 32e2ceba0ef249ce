/*
 * Drops a number of blocks with element rates biased toward configured targets. Each entry of the
 * generic parameter list becomes one Param holding a target element, a target rate and a count;
 * only the first entry's count is used. ColorDropChange turns the base creation weights of the
 * map's gems into percentages and sets each target to its configured rate. It then scales the
 * other elements down by the weight the targets gained and passes the result to field.ColorDropUp.
 */
using System.Collections.Generic;
using UnityEngine;

//
//属性変化ドロップ・・・設定した割合で一定数落下する(非ガチャ可)
//--------------------------
//ext_id444 skill_level=1  5_-_w=0.1,num=2  5_-_w=0.2,num=3

public class SkillColorDropChange : Skill
{

    bool b_Active = false;
    bool b_Ready = false;
    /// <summary>
    /// Count of blocks dropped; overwritten by the first Param's num when any Param exists.
    /// </summary>
    private int num = 3; //num

    private static Dictionary<string, int> adx;

    private List<Param> paramList = new List<Param>();

    /// <summary>
    /// One parsed parameter entry. Keys missing from the entry keep their defaults, so num stays 3.
    /// </summary>
    private class Param
    {
        public ELEMENT targetElemn;
        public float targetRate;
        public int num = 3;
    }

    public SkillColorDropChange(int skillID, int imageID, int elementID, List<Dictionary<string, string>> genericParamDic)
    {
        this.Id = skillID;
        this.ElementID = elementID;
        this.createCutin(skillID, imageID, elementID);

        this.SetParamList(genericParamDic, elementID);
        if (paramList.Count > 0)
        {
            this.num = paramList[0].num;
        }

    }

    private void SetParamList(List<Dictionary<string, string>> genericParamDic, int elementID)
    {
        for (int i = 0; i < genericParamDic.Count; i++)
        {
            Param param = new Param();
            foreach (KeyValuePair<string, string> pair in genericParamDic[i])
            {
                // Unknown keys are ignored.
                switch (pair.Key)
                {
                    case "gemColor":
                        param.targetElemn = StringParser.String2Element(pair.Value, (ELEMENT)elementID);
                        break;

                    case "rate":
                        param.targetRate = StringParser.String2Float(pair.Value);
                        break;

                    case "num":
                        param.num = StringParser.String2Int(pair.Value);
                        break;
                }
            }

            this.paramList.Add(param);
        }
    }



    public override void StartSkill()
    {
        this.b_Active = true;
        this.b_Ready = false;
    }


    public override Skill.RESULT Update()
    {

        if (this.b_Active == false)
        {
            return Skill.RESULT.IDLE;
        }
        if (this.IsLoadTexture == false)
        {
            return Skill.RESULT.IDLE;
        }

        if (this.b_Ready == false)
        {
            this.startCutin();
            this.b_Ready = true;

            return Skill.RESULT.IDLE;
        }

        ColorDropChange();
        this.b_Active = false;

        return Skill.RESULT.DIRECT;
    }


    /// <summary>
    /// 色落としチェンジ
    /// </summary>
    public void ColorDropChange()
    {
        GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
        List<ELEMENT> elements = SingletonMonoBehaviour<RootController>.Instance.mapData.Gems;

        //GameSystemData.GemCreateRateData.rateや落下属性ブロック生成割合配列{0.2,0.3,0.1.0.5}とか

        ///デフォ部の生成割合をセットした配列
        GameSystemData.GemElementRate elementRateData = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.GemCreateRateData;

        ///新規で生成割合を11_-_w=0.5のように設定された属性を設定していく
        GameSystemData.GemElementRate newElementRateData = new GameSystemData.GemElementRate();

        //生成ブロック
        List<ELEMENT> targetElements = new List<ELEMENT>();

        float totalWeight = 0;
        // Example: gems RED, BLUE and GREEN with weights 1, 1 and 2 total 4, which become 25, 25
        // and 50 percent after the next loop.
        for (int i = 0; i < elements.Count; i++)
        {
            totalWeight += elementRateData.rate[(int)elements[i]];
            newElementRateData.rate[(int)elements[i]] = elementRateData.rate[(int)elements[i]];
        }

        for (int i = 0; i < newElementRateData.rate.Length; i++)
        {
            newElementRateData.rate[i] = ((newElementRateData.rate[i] / totalWeight)) * 100;
        }

        float additionWeight = 0; //指定されたドロップブロック生成割合重みの加算
        float lowWeight = 0; //比率を指定されてない属性の合計(行動当たりのジェムブロック比率合計を100%にするため

        //比率指定はProcessXMLで正規化する、ここに来る前

        for (int i = 0; i < this.paramList.Count; i++)
        {
            // Target codes outside the rate array are skipped. additionWeight sums how far each
            // target rises (GREEN to 80 adds 30), and lowWeight sums their old shares (50).
            int elemCode = (int)this.paramList[i].targetElemn;
            if (elemCode < 0 || elemCode >= newElementRateData.rate.Length)
            {
                continue;
            }
            float w =  (this.paramList[i].targetRate - newElementRateData.rate[elemCode]);
            additionWeight += w;
            lowWeight += newElementRateData.rate[elemCode];
            newElementRateData.rate[elemCode] = this.paramList[i].targetRate;
        }

        List<ELEMENT> EelmList = new List<ELEMENT>();
        for (var i = 0; i < this.paramList.Count; i++)
        {
            EelmList.Add(this.paramList[i].targetElemn);
        }

        // Each untargeted element gives up its proportion of the gain. RED at 25 loses 25 * 30 /
        // (100 - 50) = 15 and ends at 10, so 10 + 10 + 80 = 100. Results below zero are clamped to
        // zero.
        for (var i = 0; i < newElementRateData.rate.Length; i++)
        {
            ELEMENT element = (ELEMENT)i;
            if (EelmList.Contains(element))
            {
                continue;
            }
            //elementRateの加算重みを100-[今回のupした属性割合] (100-lowWeight)としたとき、
            //[残りのジェムの割合] (newElementRateData.rate[i] * additionWeight)/(100-lowWeight)
            //[残り属性ジェムブロック生成割合] newElementRateData.rate[i] -= (newElementRateData.rate[i] * additionWeight)/(100-lowWeight);
            float adx = (newElementRateData.rate[i] * additionWeight) / (100 - lowWeight);
            newElementRateData.rate[i] -= adx;
            if (newElementRateData.rate[i] < 0)
            {
                newElementRateData.rate[i] = 0;
            }
        }

        // targetElements lists every element index of the rate array, not just the map's gems.
        // EelmList tells ColorDropUp which elements were targeted.
        for (int i = 0; i < newElementRateData.rate.Length; i++)
        {
            ELEMENT element = (ELEMENT)i;
            targetElements.Add(element);
        }

        field.ColorDropUp(this.num, targetElements, newElementRateData, EelmList);
    }
}
