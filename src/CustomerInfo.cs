/*
 * Customer record asset with name parts, a secret-tape flag, a date-hiding flag and an optional
 * profile picture.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CustomerInfo", menuName = "Dorvodor/Library/CustomerInfo", order = 1)]
public class CustomerInfo : HistoryInfo {
    public string firstName;
    public string lastName;

    public bool secretTape;

    public bool hideDate;

    public Sprite customProfilePicture;

    public string fullName {
        get {
            return firstName + " " + lastName;
        }
    }
}
