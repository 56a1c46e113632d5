/*
 * Editor asset listing currencies, with one first-match lookup by id string and another by
 * CurrencyType.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorroRa
{
    [CreateAssetMenu(fileName = "Currency List", menuName = "LorroRa/Currency List")]
    public class CurrencyList : ScriptableObject
    {
        public List<CurrencyData> currencies;

        /// <summary>
        /// Returns the shared asset rather than a copy, so edits to the result change the listed
        /// data; null when no id matches exactly.
        /// </summary>
        public CurrencyData FindCurrencyById(string id)
        {
            CurrencyData foundCurrency = null;
            foreach (CurrencyData currency in currencies)
            {
                if (currency.id.Equals(id))
                {
                    foundCurrency = currency;
                    break;
                }
            }

            return foundCurrency;
        }

        /// <summary>
        /// If two currencies share a type, only the earlier one is ever returned.
        /// </summary>
        public CurrencyData FindCurrencyByType(CurrencyType currencyType)
        {
            CurrencyData foundCurrency = null;
            foreach (CurrencyData currency in currencies)
            {
                if (currency.type == currencyType)
                {
                    foundCurrency = currency;
                    break;
                }
            }

            return foundCurrency;
        }
    }
}
