/*
 * Turns coin amounts into display text and styles NGUI labels by amount. GetCoinStr picks a number
 * format, and SetCoinEffectStype picks the text color and outline from the raw amount. SetCoin and
 * TweenCoinLabel chain these two calls, while SetTraditionalCoin builds its own truncated text
 * first. The tween helpers move a label by an offset, then either hide and reset it for reuse or
 * destroy a label created on the fly.
 */
using System;
using UnityEngine;

public class UILabelHelper
{
    public enum CoinType
    {
        thousThousands = 1, //千分划分
        traditional,        //传统
    }

    public static string GetCoinStr(long coin, int type = 0, string format = "F2",bool isRoundDown = false)
    {
        // The sign is split off and only the magnitude is formatted, so the thresholds below hold
        // for negatives too; Math.Abs throws OverflowException for long.MinValue.
        var negative = coin >= 0 ? string.Empty : "-";
        coin = Math.Abs(coin);

        string str;
        // The enum starts at 1, so the default type 0 and any unmatched int take the default
        // branch.
        switch ((CoinType)type)
        {
            case CoinType.thousThousands:
                str = coin.ToString("N0");
                break;
            case CoinType.traditional:
                if (coin > 99999999)
                {
                    if (isRoundDown)
                    {
                        // Integer division drops the fraction before formatting: 123456789 -> 1 ->
                        // "1.00亿" with F2, where the float branch gives "1.23亿".
                        str = (coin / 100000000).ToString(format) + "亿";
                    }
                    else
                    {
                        str = (coin / 100000000f).ToString(format) + "亿";
                    }
                }
                else if (coin > 999999)
                {
                    if (isRoundDown)
                    {
                        // The same truncation applies for 万: 1234567 -> 123 -> "123.00万", while
                        // the float branch gives "123.46万".
                        str = (coin / 10000).ToString(format) + "万";
                    }
                    else
                    {
                        str = (coin / 10000f).ToString(format) + "万";  
                    }
                }
                else
                {
                    // Up to 999999 the plain digits are shown and format is ignored.
                    str = coin.ToString();
                }
                break;
            default:
                str = coin.ToString(format);
                break;
        }
        return negative + str;
    }

    public static void SetTraditionalCoin(UILabel txtLabel, long coin)
    {
        string tempStr;
        // Unlike GetCoinStr this truncates instead of rounding and has no sign handling, so a
        // negative coin always shows plain digits.
        if (coin > 99999999)
        {
            // Dividing by 1000000 as a long first keeps whole hundredths of 亿: 199999999 -> 199 ->
            // 1.99 -> "1.99亿", not "2.00亿".
            tempStr = (coin / 1000000 / 100f).ToString("F2") + "亿";
        }
        else if (coin > 999999)
        {
            tempStr = (coin / 10000).ToString("F0") + "万";
        }
        else
        {
            tempStr = coin.ToString();
        }
        SetCoinEffectStype(txtLabel, coin, tempStr);
    }

    public static void SetCoinEffectStype(UILabel txtLabel, long coin,string content)
    {
        // Color and outline are reset first so a reused label keeps nothing from its previous
        // tier.
        txtLabel.color = Color.white;
        txtLabel.effectStyle = UILabel.Effect.Outline;
        // Tiers are checked from highest down and the first match wins. Every long reaches exactly
        // one branch: nonnegatives end at coin >= 0 and negatives at coin < 0. The tier is chosen
        // by the raw coin, not by content.
        if (coin > 999999999)
        {
            // [RRGGBB]...[-] is NGUI inline color markup, so the text color comes from the tag
            // while label.color stays white.
            txtLabel.text = string.Format("[{0}]{1}[-]", ColorDefine.STR_YELLOW, content);
            txtLabel.effectColor = ColorDefine.MAGENTA;
        }
        else if (coin > 99999999)
        {
            txtLabel.text = string.Format("[{0}]{1}[-]", ColorDefine.STR_YELLOW, content);
            txtLabel.effectColor = ColorDefine.RED;
        }
        else if (coin > 9999999)
        {
            txtLabel.text = string.Format("[{0}]{1}[-]", ColorDefine.STR_YELLOW, content);
            txtLabel.effectColor = ColorDefine.ColorFromRGB(0xe27000);
        }
        else if (coin > 999999)
        {
            txtLabel.text = content;    
            txtLabel.effectColor = ColorDefine.MAGENTA;
        }
        else if (coin > 99999)
        {
            txtLabel.text = string.Format("[{0}]{1}[-]", ColorDefine.STR_GREEN, content);
            txtLabel.effectStyle = UILabel.Effect.None;
        }
        else if (coin >= 0)
        {
            txtLabel.text = content;
            txtLabel.effectStyle = UILabel.Effect.None;
        }
        else if (coin < -999999999)
        {
            txtLabel.text = content;
            txtLabel.effectColor = ColorDefine.BLACK;
        }
        else if (coin < -99999999)
        {
            txtLabel.text = content;
            txtLabel.effectColor = ColorDefine.ColorFromRGB(0x436eee);
        }
        else if (coin < -9999999)
        {
            txtLabel.text = content;
            txtLabel.effectColor = ColorDefine.ColorFromRGB(0x9370db);//紫色
        }
        else if (coin < -999999)
        {
            txtLabel.text = content;
            
            txtLabel.effectColor = ColorDefine.ColorFromRGB(0x8e8e38);
        }
        else if (coin < -99999)
        {
            txtLabel.text = string.Format("[{0}]{1}[-]", "ADD8E6", content);
            txtLabel.effectStyle = UILabel.Effect.None;
        }
        else if (coin < 0)
        {
            txtLabel.text = string.Format("[{0}]{1}[-]", "B5B5B5", content);
            txtLabel.effectStyle = UILabel.Effect.None;
        }
    }

    public static void SetCoin(UILabel txtLabel, long coin, int type = 0)
    {
        // No format is passed, so type 0 shows F2 text.
        SetCoinEffectStype(txtLabel, coin, GetCoinStr(coin, type));
    }

    public static void TweenLabel(UILabel txtLabel,float duration,Vector3 pos)
    {
        NGUITools.SetActive(txtLabel.gameObject, true);
        var tween = TweenPosition.Begin(txtLabel.gameObject, duration, pos);
        tween.SetOnFinished(() =>
            {
                // Snapping back to tween.from, where the tween started, lets the same label be
                // tweened again from its original spot.
                txtLabel.transform.localPosition = tween.from;
                NGUITools.SetActive(txtLabel.gameObject, false);
            });
    }

    public static void TweenLabelUp(UILabel txtLabel, float duration, float dif)
    {
        var p = txtLabel.transform.localPosition;
        var newPos = new Vector3(p.x, p.y + dif, p.z);
        UILabelHelper.TweenLabel(txtLabel, duration, newPos);
    }

    public static void TweenCoinLabel(GameObject parent, long coin, float duration, float dif)
    {
        var addObj = NGUITools.AddChild(parent);
        var txtLabel = addObj.AddComponent<UILabel>();
        // Maximum depth draws the new label above its siblings.
        txtLabel.depth = Int32.MaxValue;
        SetCoin(txtLabel, coin, (int)CoinType.thousThousands);
        // The "+" is prepended after SetCoin has wrapped the text, so it sits outside any color
        // tag.
        txtLabel.text = "+" + txtLabel.text;
        
        var p = txtLabel.transform.localPosition;
        var newPos = new Vector3(p.x, p.y + dif, p.z);

        var tween = TweenPosition.Begin(txtLabel.gameObject, duration, newPos);
        tween.SetOnFinished(() =>
        {
            // The label object was created here, so it is destroyed rather than hidden when the
            // tween ends.
            NGUITools.DestroyImmediate(addObj);
        });
    }
}
