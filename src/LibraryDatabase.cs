/*
 * Asset of library checkout records: one history per book, each listing customers with a checkout
 * date. Lookups run linearly over checkOutHistory, by book, by customer and by text over customer
 * names or book titles. Customer results are de-duplicated, since one customer can appear under
 * many books.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One customer's checkout of one book, with a month, day and year.
/// </summary>
[System.Serializable]
public class CustomerCheckOutInfo
{
    public CustomerInfo customer;

    public int checkOutMonth = 1;
    public int checkOutDay = 1;
    public int checkOutYear = 1990;
}

[CreateAssetMenu(fileName = "LibraryDatabase", menuName = "Dorvodor/Library/LibraryDatabase", order = 1)]
public class LibraryDatabase : ScriptableObject
{
    [System.Serializable]
    public class CheckOutHistory
    {
        public bool recordBroken = false;

        public BookInfo book;

        public List<CustomerCheckOutInfo> customers = new List<CustomerCheckOutInfo>();

        /// <summary>
        /// Returns the first entry for the customer, or null if none.
        /// </summary>
        public CustomerCheckOutInfo GetCustomerCheckOutInfo(CustomerInfo customer)
        {
            foreach(CustomerCheckOutInfo info in customers)
            {
                if (info.customer == customer)
                    return info;
            }

            return null;
        }
    }

    public List<CheckOutHistory> checkOutHistory = new List<CheckOutHistory>();

    /// <summary>
    /// Only logs the index of each history with no book or an empty title, and their count; nothing
    /// is changed.
    /// </summary>
    public void FindBlankEntry()
    {
        Debug.Log("Finding blank entries");
        int count = 0;
        for(int i = 0; i < checkOutHistory.Count; i++)
        {
            CheckOutHistory history = checkOutHistory[i];

            if(history.book == null || history.book.title == "")
            {
                Debug.Log(i + " : " + history);
                count++;
            }
        }

        Debug.Log("Entries found: " + count);
    }

    /// <summary>
    /// Returns the first history whose book matches, or null when none does.
    /// </summary>
    public CheckOutHistory GetBookHistory(BookInfo info)
    {
        foreach(CheckOutHistory history in checkOutHistory)
        {
            if (history.book == info)
            {
                return history;
            }
        }

        return null;
    }

    /// <summary>
    /// Collects every history the customer appears in; returns an empty list when none.
    /// </summary>
    public List<CheckOutHistory> GetCustomerHistory(CustomerInfo info)
    {
        List<CheckOutHistory> history = new List<CheckOutHistory>();

        foreach(CheckOutHistory checkOut in checkOutHistory)
        {
            if(ContainsCustomer(checkOut, info))
            {
                history.Add(checkOut);
            }
        }

        return history;
    }

    public bool ContainsCustomer(CheckOutHistory history, CustomerInfo customer)
    {
        for (int i = 0; i < history.customers.Count; i++)
        {
            if (history.customers[i].customer == customer)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Null or empty text gives an empty list. Two-character text also matches customers by
    /// initials. Every search then matches a substring of the first and last name joined, with
    /// spaces removed and case ignored.
    /// </summary>
    public List<CustomerInfo> SearchForCustomers(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return new List<CustomerInfo>();
        }

        Debug.Log(text + " : " + text.Length);

        List<CustomerInfo> foundCustomers = new List<CustomerInfo>();

        // For debugging
        if (text.Length == 2)
        {
            // For "jd", a customer whose first name starts with j and last name with d is added,
            // in either case.
            foreach (CustomerInfo customer in GetAllCustomers())
            {
                // A customer with an empty first or last name has no initials to match.
                if (customer.firstName.Length == 0 || customer.lastName.Length == 0)
                {
                    continue;
                }
                Debug.Log(customer.firstName[0].ToString().ToLower() + " : " + text[0].ToString().ToLower());
                Debug.Log(customer.lastName[0].ToString().ToLower() + " : " + text[1].ToString().ToLower());

                if (customer.firstName[0].ToString().ToLower() == text[0].ToString().ToLower())
                {
                    if (customer.lastName[0].ToString().ToLower() == text[1].ToString().ToLower())
                    {
                        foundCustomers.Add(customer);
                    }
                }
            }
        }

        // The text is normalized the same way as the names below it.
        text = text.Replace(" ", "").ToLower();
        
        foreach(CheckOutHistory history in checkOutHistory)
        {
            foreach(CustomerCheckOutInfo customer in history.customers)
            {
                // "Jane Doe" becomes "janedoe", so the text "e do" (normalized to "edo") matches.
                if((customer.customer.firstName + customer.customer.lastName).Replace(" ", "").ToLower().Contains(text))
                {
                    // Skips customers already found, including those added by the initials match.
                    if (!foundCustomers.Contains(customer.customer))
                        foundCustomers.Add(customer.customer);
                }
            }
        }

        return foundCustomers;
    }

    /// <summary>
    /// Lists each customer once, in the order they first appear across the histories.
    /// </summary>
    public List<CustomerInfo> GetAllCustomers()
    {
        List<CustomerInfo> foundCustomers = new List<CustomerInfo>();

        foreach (CheckOutHistory history in checkOutHistory)
        {
            foreach (CustomerCheckOutInfo customer in history.customers)
            {
                if (!foundCustomers.Contains(customer.customer))
                    foundCustomers.Add(customer.customer);
            }
        }

        return foundCustomers;
    }

    /// <summary>
    /// Matches book titles with spaces removed and case ignored; a book listed in several histories
    /// is added once for each.
    /// </summary>
    public List<BookInfo> SearchForBookHistory(string text)
    {
        text = text.Replace(" ", "").ToLower();

        List<BookInfo> foundBooks = new List<BookInfo>();

        foreach (CheckOutHistory history in checkOutHistory)
        {
            if(history.book.title.Replace(" ", "").ToLower().Contains(text))
            {
                foundBooks.Add(history.book);
            }
        }

        return foundBooks;
    }
}
