/*
 * Book record asset holding a title, a checked-out flag and a date-hiding flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BookInfo", menuName = "Dorvodor/Library/BookInfo", order = 1)]
public class BookInfo : HistoryInfo {
    public string title;
    public bool checkedOut;

    public bool hideDate;
}
