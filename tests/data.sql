DELETE FROM ProductLevel; DELETE FROM expensecategory; DELETE FROM expensedata; DELETE FROM expenseshopdata; DELETE FROM productlevelaccess; DELETE FROM language;
INSERT INTO language VALUES (1, '#,##0.00'), (2, '0.0');
INSERT INTO ProductLevel VALUES (1, 'Central', 1, 1, 0), (2, 'Harbour & Pier', 1, 1, 0), (3, 'Airport', 1, 1, 0), (4, 'Closed', 1, 1, 1);
INSERT INTO productlevelaccess VALUES (1, 1), (1, 2), (1, 4), (2, 3);
INSERT INTO expensecategory VALUES (1, 'Utility', 1, 0), (2, 'Staff & Pay', 2, 0);
INSERT INTO expensedata VALUES (1, 1, 'Water', 1, 0), (2, 1, 'Gas & Power', 2, 0), (3, 2, 'Wages', 1, 0), (4, 2, 'Bonus', 2, 1);
INSERT INTO expenseshopdata VALUES (1, 1, MONTH(CURDATE()), YEAR(CURDATE()), 1234.5, 0), (1, 2, MONTH(CURDATE()), YEAR(CURDATE()), 999, 1),
    (2, 3, MONTH(CURDATE()), YEAR(CURDATE()), 300, 0), (2, 2, MONTH(CURDATE()) % 12 + 1, YEAR(CURDATE()), 55, 0);
