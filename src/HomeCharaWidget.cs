/*
 * Holds a single public image reference for the character pose.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeCharaWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIImage charaPose;
}
}
