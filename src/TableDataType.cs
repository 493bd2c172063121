/*
 * Table data formats JSON, LUA and XML, with explicit values zero to two.
 */
using UnityEngine;
public enum TableDataType {
    JSON = 0,
    LUA = 1,
    XML = 2,
}
