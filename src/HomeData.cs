/*
 * Component with one public HomeInfo field and no behaviour of its own.
 */
using UnityEngine;
using Jalsato.Service.Noraneco;

public class HomeData : MonoBehaviour
{
public HomeInfo homeInfo;
}
