/*
 * Loading view controller that adds nothing beyond its base ViewController.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using System.Security.Cryptography;

public class LoadingViewController : ViewController
{
    public LoadingViewController() {

    }
}
